/*
 * Request bodies for commission calls: a period id, a user in a period, a page number and size for
 * the admin list, a commission id, and a commission id with the extra bonus to set on it.
 */
namespace Galletix.Entities.Request
{
    public class RequestCommissionPeriodId
    {
        public int CommissionPeriodId { get; set; }
    }

    public class RequestUserCommissionByUser
    {
        public int UserId { get; set; }
        public int CommissionPeriodId { get; set; }
    }

    public class RequestUserCommissionForAdmin
    {
        public int number { get; set; }
        public int size { get; set; }
    }

    public class RequestCommissionId
    {
        public int CommissionId { get; set; }
    }

    public class RequestUpdateCommissionByCommissionId
    {
        public int CommissionId { get; set; }
        public double ExtraBonus { get; set; }
    }
}
