/*
 * Contract for wallet movements: user and admin inserts, an admin edit, a per-period purge,
 * single-row detail, a dated report with running balances and the list of movement types. Listings
 * come in pairs, a Count giving the pager's total and a Get returning one page, so a filter added
 * to one half of a pair belongs in the other as well.
 */
using Galletix.Entities;
using Galletix.Entities.Request;
using System.Collections.Generic;

namespace Galletix.Data.Interfaces
{
    public interface IMovementOfCommitteesDAL
    {
        void SaveMovementOfCommittees(SaveMovementOfCommitteesForUser movement);
        void SaveMovementOfCommitteesForAdmin(SaveMovementOfCommitteesForAdmin movement);
        int GetCountMovementOfCommitteesForUser(RequestMovementOfCommittees request);
        List<MovementOfCommitteesForUser> GetMovementOfCommitteesForUser(RequestMovementOfCommittees request);
        int GetCountMovementOfCommitteesForAdmin(RequestMovementOfCommitteesForAdmin request);
        List<MovementOfCommitteesForAdmin> GetMovementOfCommitteesForAdmin(RequestMovementOfCommitteesForAdmin request);
        void UpdateMovementOfCommitteesForAdmin(UpdateMovementOfCommitteesByAdmin movement);
        /// <summary>
        /// Removes the period's type 1 movements, leaving every other movement in place.
        /// </summary>
        void CleanMovementOfCommitteesForAdmin(int commissionPeriodId);
        DetailMovementOfCommittees GetDetailMovementOfCommittees(RequestMovementOfCommitteesId request);
        List<MovementOfCommitteesForReport> GetMovementOfCommitteesForReport(RequestMovementOfCommitteesForReport request);
        List<TypeProcessMovementOfCommittees> GetListTypeProcessMovementOfCommittees();
    }
}
