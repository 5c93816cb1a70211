using Galletix.Data.Interfaces;
using Galletix.Entities;

namespace Galletix.Data
{
    public class StoreDAL : BaseDAL, IStoreDAL
    {
        public StoreDAL(string connectionString) : base(connectionString) { }

        /// <summary>
        /// Amount is the store's available balance: its wholesale commissions less what it has paid
        /// from that balance (orders of type 1).
        /// </summary>
        public InformationWholesale GetIndexInformationWholesale(int storeId)
        {
            return QueryFirst<InformationWholesale>(@"SELECT (SELECT COALESCE(SUM(amount), 0) FROM commission_wholesale WHERE store_id = @storeId)
                - (SELECT COALESCE(SUM(net_amount), 0) FROM wholesale_order WHERE store_id = @storeId AND type_purchase_wholesale_id = 1) AS amount", new { storeId });
        }
    }
}
