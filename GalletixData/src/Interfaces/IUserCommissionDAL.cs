/*
 * Contract for the per-user, per-period commission rows: reads for users, admins and reports, the
 * wallet balance, and the steps of a period's recalculation. The patron and retirement Update
 * methods add to what is stored, so their Clean method for the same period has to run first or a
 * rerun doubles the sums. The network reads return the chain of sponsors above a user.
 */
using Galletix.Entities;
using Galletix.Entities.Request;
using System.Collections.Generic;

namespace Galletix.Data.Interfaces
{
    public interface IUserCommissionDAL
    {
        CommissionByUser GetCommissionByUser(int userId, int commissionPeriodId);
        List<HistoricalCommission> GetHistoricalCommissionByUser(int userId);
        DetailPatronBonus GetDetailPatronBonus(int commissionId);
        DetailRetirementBonus GetDetailRetirementBonusByUser(int commissionId);
        double GetCommissionToBeCollected(int userId);
        /// <summary>
        /// Zeroes the period's patron bonus and level columns without deleting any row.
        /// </summary>
        void CleanPatronBonusByPeriod(int commissionPeriodId);
        void CleanRetirementBonusByPeriod(int commissionPeriodId);
        void CleanRTIBonusByPeriod(int commissionPeriodId);
        List<UserNetworkForPatronBonus> GetUserNetworkForPatronBonus(int userId, int commissionPeriodId);
        List<UserNetworkForRetirementBonus> GetUserNetworkForRetirementBonus(int userId, int commissionPeriodId);
        void UpdatePatronBonusByPeriod(DataForUpdatePatronBonus data);
        void UpdateRetirementBonusByPeriod(DataForUpdateRetirementBonus data);
        void UpdateRTIBonusByPeriod(int commissionPeriodId);
        int CountCommissionForAdmin(RequestUserCommissionForAdmin request);
        List<UserCommissionForAdmin> GetCommissionForAdmin(RequestUserCommissionForAdmin request);
        List<UsersWithCommission> GetUsersWithComission(int commissionPeriodId);
        List<ReportNetworkWithCommission> GetReportNetworkWithCommission(int commissionPeriodId);
        List<ReportGeneralCommission> GetReportGeneralCommission(int commissionPeriodId);
        DetailCommissionByCommissionId GetDetailCommissionByCommissionId(RequestCommissionId request);
        void UpdateCommissionUserByCommissionId(RequestUpdateCommissionByCommissionId request);
    }
}
