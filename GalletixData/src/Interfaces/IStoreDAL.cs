/*
 * Contract for a store's wholesale index data, its available balance.
 */
using Galletix.Entities;

namespace Galletix.Data.Interfaces
{
    public interface IStoreDAL
    {
        InformationWholesale GetIndexInformationWholesale(int storeId);
    }
}
