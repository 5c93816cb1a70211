/*
 * Contract for wholesale orders: saving an order returns its generated id, which each detail line
 * then carries, and saving a line also takes its quantity out of the given warehouse's stock.
 * Lists come as count and page pairs for a store, for admins and for one order's lines; deleting,
 * approving and recording a deposit each act on one order id.
 */
using Galletix.Entities;
using Galletix.Entities.Request;
using System.Collections.Generic;

namespace Galletix.Data.Interfaces
{
    public interface IOrderWholesaleDAL
    {
        int SaveWholesaleOrder(OrderWholesale order);
        void SaveWholesaleOrderDetail(OrderWholesaleDetail detail, int warehouseId);
        int CountWholesaleOrderHistorical(RequestOrderWholesaleByStore request);
        List<OrderWholesaleHistorical> GetWholesaleOrderHistorical(RequestOrderWholesaleByStore request);
        int GetCountWholesaleOrderForAdmin(RequestOrderWholesaleByAdmin request);
        List<OrderWholesaleForAdmin> GetWholesaleOrderForAdmin(RequestOrderWholesaleByAdmin request);
        int GetCountDetailWholesaleOrder(RequestOrderWholesaleDetailByOrderWholesaleId request);
        List<OrderWholesaleDetailByWholesaleOrderId> GetDetailWholesaleOrder(RequestOrderWholesaleDetailByOrderWholesaleId request);
        void DeleteOrderWholesale(RequestOrderWholesaleId request);
        void ApproveOrderWholesale(RequestOrderWholesaleId request);
        void ApproveShippingStatus(RequestOrderWholesaleId request);
        void SavePaymentDepositWholesale(PaymentDepositoWholesale deposit);
    }
}
