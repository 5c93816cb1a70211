/*
 * Reads a period's purchases for the bonus calculations, and its wholesale commission per store.
 * Purchases with a package feed the patron list and those without feed the retirement list; the
 * two filters are complementary, so each purchase of the period lands in exactly one of them.
 */
using Galletix.Data.Interfaces;
using Galletix.Entities;
using System.Collections.Generic;

namespace Galletix.Data
{
    public class PurchaseDAL : BaseDAL, IPurchaseDAL
    {
        public PurchaseDAL(string connectionString) : base(connectionString) { }

        public List<PurchasesForPatronBonus> GetPurchasesForPatronBonus(int commissionPeriodId)
        {
            return Query<PurchasesForPatronBonus>("SELECT user_id, real_points FROM purchase WHERE commission_period_id = @commissionPeriodId AND package_id IS NOT NULL", new { commissionPeriodId });
        }

        public List<PurchasesForRetirementBonus> GetPurchasesForRetirementBonus(int commissionPeriodId)
        {
            return Query<PurchasesForRetirementBonus>("SELECT user_id, real_points FROM purchase WHERE commission_period_id = @commissionPeriodId AND package_id IS NULL", new { commissionPeriodId });
        }

        public List<RecalculationCommissionWholesale> GetRecalculationCommissionWholesale(int commissionPeriodId)
        {
            // Sums net_amount per store and multiplies by that store's commission_percentage:
            // sales of 100 and 250 at 0.05 give 17.5. Grouping by the percentage as well lets it
            // stand outside SUM, and purchases whose store_id has no store row are dropped by the
            // inner join.
            return Query<RecalculationCommissionWholesale>(@"SELECT p.store_id, SUM(p.net_amount) * s.commission_percentage AS commission_wholesale
                FROM purchase p JOIN store s ON s.store_id = p.store_id
                WHERE p.commission_period_id = @commissionPeriodId
                GROUP BY p.store_id, s.commission_percentage", new { commissionPeriodId });
        }
    }
}
