/*
 * Data shapes for commissions: rows read from the commission table and its reports, the level
 * breakdowns of the patron and retirement bonuses, the inputs of a period's bonus calculation and
 * an admin page holder. Dapper fills members by name, mapping snake_case columns through BaseDAL's
 * underscore setting, so a renamed member no longer matches its column and is left at its default.
 * The level classes build on one another: patron has seven levels, retirement adds three, and the
 * update classes add the period, user and bonus amount.
 */
using System.Collections.Generic;

namespace Galletix.Entities
{
    /// <summary>
    /// Members from CommissionId down to TotalCommission match the commission query; the history,
    /// the two level details and CommissionToBeCollected correspond to the separate reads
    /// GetHistoricalCommissionByUser, GetDetailPatronBonus, GetDetailRetirementBonusByUser and
    /// GetCommissionToBeCollected.
    /// </summary>
    public class CommissionByUser
    {
        public int CommissionId { get; set; }
        public string PeriodName { get; set; }
        public double PatronBonus { get; set; }
        public double RetirementBonus { get; set; }
        /// <summary>
        /// Filled from rti_bonus, since underscores are dropped and case is ignored.
        /// </summary>
        public double RTIBonus { get; set; }
        public double ExtraBonus { get; set; }
        public double TotalCommission { get; set; }
        public List<HistoricalCommission> HistoricalCommission { get; set; }
        public DetailPatronBonus DetailPatronBonus { get; set; }
        public DetailRetirementBonus detailRetirementBonus { get; set; }
        public double CommissionToBeCollected { get; set; }
    }

    /// <summary>
    /// Read from the full commission select; only the period name and the total are kept, and the
    /// other columns are ignored.
    /// </summary>
    public class HistoricalCommission
    {
        public string PeriodName { get; set; }
        public double TotalCommission { get; set; }
    }

    public class DetailPatronBonus
    {
        public double Level1 { get; set; }
        public double Level2 { get; set; }
        public double Level3 { get; set; }
        public double Level4 { get; set; }
        public double Level5 { get; set; }
        public double Level6 { get; set; }
        public double Level7 { get; set; }
    }

    /// <summary>
    /// Seven inherited levels and three more make ten, one for each retirement level column.
    /// </summary>
    public class DetailRetirementBonus : DetailPatronBonus
    {
        public double Level8 { get; set; }
        public double Level9 { get; set; }
        public double Level10 { get; set; }
    }

    /// <summary>
    /// Pairs a percentage with a range id and a package id; the retirement form below has no
    /// package.
    /// </summary>
    public class DictionaryForPatronBonus
    {
        public double Percentage { get; set; }
        public int RangeId { get; set; }
        public int PackageId { get; set; }
    }

    public class DictionaryForRetirementBonus
    {
        public double Percentage { get; set; }
        public int RangeId { get; set; }
    }

    /// <summary>
    /// user_id and real_points of one purchase; the retirement form below has the same shape and
    /// differs only in the package filter that selects it.
    /// </summary>
    public class PurchasesForPatronBonus
    {
        public int UserId { get; set; }
        public double RealPoints { get; set; }
    }

    public class PurchasesForRetirementBonus
    {
        public int UserId { get; set; }
        public double RealPoints { get; set; }
    }

    /// <summary>
    /// One sponsor from GetUpline; UserID is filled from user_id, since case is ignored.
    /// </summary>
    public class UserNetworkForPatronBonus
    {
        public int UserID { get; set; }
        public int RangeId { get; set; }
        public int PackageId { get; set; }
    }

    public class UserNetworkForRetirementBonus
    {
        public int UserID { get; set; }
        public int RangeId { get; set; }
    }

    public class DataForUpdatePatronBonus : DetailPatronBonus
    {
        public int CommissionPeriodId { get; set; }
        public int UserId { get; set; }
        public double PatronBonus { get; set; }
    }

    public class DataForUpdateRetirementBonus : DetailRetirementBonus
    {
        public int CommissionPeriodId { get; set; }
        public int UserId { get; set; }
        public double RetirementBonus { get; set; }
    }

    /// <summary>
    /// One page of the admin commission list with its page number, size and page total.
    /// </summary>
    public class GetUserCommissionPagination
    {
        public int TotalPages { get; set; }
        public int Page { get; set; }
        public int Size { get; set; }
        public List<UserCommissionForAdmin> UserCommissionForAdmin { get; set; }
    }

    public class UserCommissionForAdmin
    {
        public int CommissionId { get; set; }
        public string PeriodName { get; set; }
        public string UserName { get; set; }
        public string Names { get; set; }
        public double PatronBonus { get; set; }
        public double RetirementBonus { get; set; }
        public double RTIBonus { get; set; }
        public double ExtraBonus { get; set; }
        public double TotalCommission { get; set; }
    }

    /// <summary>
    /// Adds the pp, vg and status columns of the same commission row to the admin fields.
    /// </summary>
    public class DetailCommissionByCommissionId : UserCommissionForAdmin
    {
        public double PP { get; set; }
        public double VG { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// AmountCommission takes total_commission through the amount_commission alias.
    /// </summary>
    public class UsersWithCommission
    {
        public int UserId { get; set; }
        public string PeriodName { get; set; }
        public double AmountCommission { get; set; }
    }

    /// <summary>
    /// One row of the network report: the twelve members follow the report's header columns in order.
    /// </summary>
    public class ReportNetworkWithCommission
    {
        public string PeriodName { get; set; }
        public string UserName { get; set; }
        public string Names { get; set; }
        public string LastNames { get; set; }
        /// <summary>
        /// PP, VG and Status come from the commission row through c.*, matched with case ignored.
        /// </summary>
        public double PP { get; set; }
        public double VG { get; set; }
        public string Status { get; set; }
        public double PatronBonus { get; set; }
        public double RetirementBonus { get; set; }
        public double RTIBonus { get; set; }
        public double ExtraBonus { get; set; }
        public double TotalCommission { get; set; }
    }

    /// <summary>
    /// One row of the general report: the nine members follow the report's header columns in order.
    /// </summary>
    public class ReportGeneralCommission
    {
        public string PeriodName { get; set; }
        public string UserName { get; set; }
        public string Names { get; set; }
        public string LastNames { get; set; }
        public double PatronBonus { get; set; }
        public double RetirementBonus { get; set; }
        public double RTIBonus { get; set; }
        public double ExtraBonus { get; set; }
        public double TotalCommission { get; set; }
    }

    /// <summary>
    /// The store id and the computed commission_wholesale of PurchaseDAL's per-store sum.
    /// </summary>
    public class RecalculationCommissionWholesale
    {
        public int StoreId { get; set; }
        public double CommissionWholesale { get; set; }
    }
}
