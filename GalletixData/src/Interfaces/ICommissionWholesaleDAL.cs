/*
 * Contract for saving a store's wholesale commission for one period.
 */
namespace Galletix.Data.Interfaces
{
    public interface ICommissionWholesaleDAL
    {
        void SaveCommissionWholesale(int commissionPeriodId, int storeId, double amount);
    }
}
