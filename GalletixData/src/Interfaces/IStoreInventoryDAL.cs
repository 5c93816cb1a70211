/*
 * Contract for one product's stock row in one warehouse.
 */
using Galletix.Entities;

namespace Galletix.Data.Interfaces
{
    public interface IStoreInventoryDAL
    {
        StoreInventory GetStockForProductAndStore(int productId, int warehouseId);
    }
}
