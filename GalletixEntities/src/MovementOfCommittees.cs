/*
 * Data shapes for wallet movements: the values written when a user or an admin saves a movement or
 * an admin edits one, the rows read back for a user, for an admin, for one movement's detail and
 * for the wallet report, the movement-type list, a success-and-message reply, and pages of
 * movements. The read shapes nest by inheritance, each adding members to the one below it: user
 * rows, then the admin's UserName, then the detail's ids, Receipt and FileName. Amounts are kept
 * positive; the tests sum them by TypeOfMovement, adding "Ingreso" and subtracting "Salida".
 */
using System;
using System.Collections.Generic;

namespace Galletix.Entities
{
    /// <summary>
    /// Filled from a user's request; in the tests such a save is stored as a "Salida" with status
    /// "Pendiente".
    /// </summary>
    public class SaveMovementOfCommitteesForUser
    {
        public int UserId { get; set; }
        public int MappingTypeMovementOfCommitteesId { get; set; }
        public string TypeOfMovement { get; set; }
        public string Concept { get; set; }
        public string Receipt { get; set; }
        public string FileName { get; set; }
        public double Amount { get; set; }
        public string Status { get; set; }
        public string Observation { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime LastModifierTime { get; set; }
        public int CreationUser { get; set; }
        public int LastModifierUser { get; set; }
    }

    /// <summary>
    /// PurchaseId and CommissionPeriodId are nullable, so an admin movement may belong to neither;
    /// the tests save type 1 with a period and no purchase, and it is stored as an "Ingreso" marked
    /// "Realizado".
    /// </summary>
    public class SaveMovementOfCommitteesForAdmin
    {
        public int UserId { get; set; }
        public string TypeOfMovement { get; set; }
        public int? PurchaseId { get; set; }
        public int MappingTypeMovementOfCommitteesId { get; set; }
        public string Concept { get; set; }
        public double Amount { get; set; }
        public string Status { get; set; }
        public int? CommissionPeriodId { get; set; }
        public DateTime CreationTime { get; set; }
        public int CreationUser { get; set; }
    }

    /// <summary>
    /// Has no TypeOfMovement, Receipt or creation members, so an edit carries only the values
    /// listed here; the tests use it to turn a pending withdrawal of 40 into one of 35 marked
    /// "Realizado".
    /// </summary>
    public class UpdateMovementOfCommitteesByAdmin
    {
        public int MovementOfCommitteesId { get; set; }
        public int UserId { get; set; }
        public int? PurchaseId { get; set; }
        public int MappingTypeMovementOfCommitteesId { get; set; }
        public int? CommissionPeriodId { get; set; }
        public string Concept { get; set; }
        public double Amount { get; set; }
        public string Status { get; set; }
        public string FileName { get; set; }
        public string Observation { get; set; }
        public DateTime LastModifierTime { get; set; }
        public int LastModifierUser { get; set; }
    }

    public class MovementOfCommitteesForUser
    {
        public int MovementOfCommitteesId { get; set; }
        public string TypeOfMovement { get; set; }
        public string Concept { get; set; }
        public double Amount { get; set; }
        public string Status { get; set; }
        public string Observation { get; set; }
        public DateTime CreationTime { get; set; }
    }

    public class MovementOfCommitteesForAdmin : MovementOfCommitteesForUser
    {
        public string UserName { get; set; }
    }

    public class DetailMovementOfCommittees : MovementOfCommitteesForAdmin
    {
        public int UserId { get; set; }
        public int? PurchaseId { get; set; }
        public int MappingTypeMovementOfCommitteesId { get; set; }
        public int? CommissionPeriodId { get; set; }
        public string Receipt { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// One row of the wallet report: the first eleven members follow the report's header columns in
    /// order; the last three are ids that the report leaves out.
    /// </summary>
    public class MovementOfCommitteesForReport
    {
        public string UserName { get; set; }
        public string Names { get; set; }
        public string PeriodName { get; set; }
        public string TypeOfMovement { get; set; }
        public string Concept { get; set; }
        public string Receipt { get; set; }
        public double Amount { get; set; }
        /// <summary>
        /// Balance after this movement, counting movements from before the report's range: in the
        /// tests an income of 100 three days earlier and a withdrawal of 30 today give 70.
        /// </summary>
        public double CommissionToBeCollected { get; set; }
        public string Status { get; set; }
        public string Observation { get; set; }
        public DateTime CreationTime { get; set; }
        public int MovementOfCommitteesId { get; set; }
        public int UserId { get; set; }
        public int? CommissionPeriodId { get; set; }
    }

    public class TypeProcessMovementOfCommittees
    {
        public int TypeMovementOfCommitteesId { get; set; }
        public string Name { get; set; }
    }

    public class GeneralReponseCommission
    {
        /// <summary>
        /// On a refused share isSuccess is false and message holds the reason text, as the tests
        /// check.
        /// </summary>
        public bool isSuccess { get; set; }
        public string message { get; set; }
    }

    public class GetMovementOfCommitteesPagination
    {
        /// <summary>
        /// Pages are numbered from 1, and TotalPages counts a partial last page: in the tests three
        /// movements at Size 2 give 2 pages, the second holding one movement.
        /// </summary>
        public int TotalPages { get; set; }
        public int Page { get; set; }
        public int Size { get; set; }
        public List<MovementOfCommitteesForUser> MovementOfCommitteesForUsers { get; set; }
    }

    public class GetMovementOfCommitteesPaginationForAdmin
    {
        public int TotalPages { get; set; }
        public int Page { get; set; }
        public int Size { get; set; }
        public List<MovementOfCommitteesForAdmin> MovementOfCommitteesForAdmin { get; set; }
    }
}
