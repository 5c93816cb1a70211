/*
 * Request bodies for wallet movements: pages for a user or an admin, a user's withdrawal, a share
 * from one user to another, an admin's save and edit, one movement's id, and a date range for the
 * report.
 */
using System;

namespace Galletix.Entities.Request
{
    public class RequestMovementOfCommittees
    {
        public int userId { get; set; }
        /// <summary>
        /// number is the page, starting at 1, and size is the rows per page; in the tests page 1
        /// holds the newest movements.
        /// </summary>
        public int number { get; set; }
        public int size { get; set; }
    }

    public class RequestMovementOfCommitteesForAdmin
    {
        public int number { get; set; }
        public int size { get; set; }
    }

    public class RequestSaveMovementOfCommitteesByUser
    {
        public int userId { get; set; }
        public string concept { get; set; }
        public string receipt { get; set; }
        public string fileName { get; set; }
        public double amount { get; set; }
    }

    /// <summary>
    /// The tests refuse an amount of zero, or one above the giver's balance less pending
    /// withdrawals, and credit the receiver in the active period.
    /// </summary>
    public class RequestShareMovementOfCommitteesByUser
    {
        public int userId { get; set; }
        public string userName { get; set; }
        public int receivingUserId { get; set; }
        public string receivingUserName { get; set; }
        public double amount { get; set; }
    }

    public class RequestSaveMovementOfCommitteesByAdmin
    {
        public int userId { get; set; }
        public int? purchaseId { get; set; }
        public int mappingTypeMovementOfCommitteesId { get; set; }
        public int? commissionPeriodId { get; set; }
        public string concept { get; set; }
        public double amount { get; set; }
    }

    public class RequestUpdateMovementOfCommitteesByAdmin
    {
        public int movementOfCommitteesId { get; set; }
        public int userId { get; set; }
        public int? purchaseId { get; set; }
        public int mappingTypeMovementOfCommitteesId { get; set; }
        public int? commissionPeriodId { get; set; }
        public string concept { get; set; }
        public double amount { get; set; }
        public string status { get; set; }
        public string fileName { get; set; }
        public string observation { get; set; }
    }

    public class RequestMovementOfCommitteesId
    {
        public int movementOfCommitteesId { get; set; }
    }

    public class RequestMovementOfCommitteesForReport
    {
        /// <summary>
        /// Both ends count: with startDate and endDate set to the same day, the tests get that
        /// day's movements.
        /// </summary>
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
    }
}
