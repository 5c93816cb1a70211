/*
 * Stores one wholesale commission per store and period as an upsert, which needs a unique key on
 * the pair: saving the same pair again replaces the stored amount instead of adding to it or
 * failing.
 */
using Galletix.Data.Interfaces;

namespace Galletix.Data
{
    public class CommissionWholesaleDAL : BaseDAL, ICommissionWholesaleDAL
    {
        public CommissionWholesaleDAL(string connectionString) : base(connectionString) { }

        public void SaveCommissionWholesale(int commissionPeriodId, int storeId, double amount)
        {
            Execute(@"INSERT INTO commission_wholesale (commission_period_id, store_id, amount) VALUES (@commissionPeriodId, @storeId, @amount)
                ON CONFLICT (commission_period_id, store_id) DO UPDATE SET amount = EXCLUDED.amount", new { commissionPeriodId, storeId, amount });
        }
    }
}
