/*
 * Request bodies for wholesale orders: a new order with its product lines, pages of a store's
 * orders, of all orders and of one order's lines, an order id, and a deposit payment.
 */
using System.Collections.Generic;

namespace Galletix.Entities.Request
{
    public class RequestOrderWholesale
    {
        public int WarehouseId { get; set; }
        public int StoreId { get; set; }
        public double GrossAmount { get; set; }
        public double NetAmount { get; set; }
        public int Quantity { get; set; }
        public string StatusPurchase { get; set; }
        public int TypePurchaseWholesaleId { get; set; }
        public string TypePayment { get; set; }
        public List<OrderWholesaleDetail> orderWholesaleDetail { get; set; }

        /// <summary>
        /// Being nested, this type is distinct from Galletix.Entities.OrderWholesaleDetail; it has
        /// no WholesaleOrderId, since its lines travel inside their order.
        /// </summary>
        public class OrderWholesaleDetail
        {
            public int ProductId { get; set; }
            public int Quantity { get; set; }
            public double SubtotalGrossAmount { get; set; }
            public double SubtotalNetAmount { get; set; }
        }
    }

    public class RequestOrderWholesaleByStore
    {
        public int StoreId { get; set; }
        public int number { get; set; }
        public int size { get; set; }
    }

    public class RequestOrderWholesaleByAdmin
    {
        public int number { get; set; }
        public int size { get; set; }
    }

    public class RequestOrderWholesaleDetailByOrderWholesaleId
    {
        public int WholesaleOrderId { get; set; }
        public int number { get; set; }
        public int size { get; set; }
    }

    public class RequestOrderWholesaleId
    {
        public int WholesaleOrderId { get; set; }
    }

    public class RequestSavePaymentDepositWholesale
    {
        public int wholesaleOrderId { get; set; }
        /// <summary>
        /// Sent as text; PaymentDepositoWholesale holds the stored date as a DateTime.
        /// </summary>
        public string paymentDate { get; set; }
        public string bank { get; set; }
        public string imageUrl { get; set; }
        public string operatingNumber { get; set; }
    }
}
