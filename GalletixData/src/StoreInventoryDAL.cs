/*
 * Reads the quantity and free_stock of one product in one warehouse, matching the warehouse id
 * against store_inventory.store_id; with no row QueryFirstOrDefault returns null.
 */
using Galletix.Data.Interfaces;
using Galletix.Entities;

namespace Galletix.Data
{
    public class StoreInventoryDAL : BaseDAL, IStoreInventoryDAL
    {
        public StoreInventoryDAL(string connectionString) : base(connectionString) { }

        public StoreInventory GetStockForProductAndStore(int productId, int warehouseId)
        {
            return QueryFirst<StoreInventory>("SELECT quantity, free_stock FROM store_inventory WHERE product_id = @productId AND store_id = @warehouseId", new { productId, warehouseId });
        }
    }
}
