/*
 * Data shapes for wholesale orders placed by a store at a warehouse: the order header, its product
 * lines, a stock row, an amount, a bank-deposit payment record, a message-and-status reply, and
 * pages of orders or lines. Order shapes nest by inheritance: the bare header, then the header
 * with its WholesaleOrderId for a store's history, then that with the StoreName for an admin. Line
 * shapes follow the same pattern, adding the line id and ProductName to the plain line.
 */
using System;
using System.Collections.Generic;

namespace Galletix.Entities
{
    public class OrderWholesale
    {
        public int WarehouseId { get; set; }
        public int StoreId { get; set; }
        public double GrossAmount { get; set; }
        public double NetAmount { get; set; }
        public int Quantity { get; set; }
        public string StatusPurchase { get; set; }
        /// <summary>
        /// ShippingStatus has no counterpart in RequestOrderWholesale, so a new order's request
        /// never carries it.
        /// </summary>
        public string ShippingStatus { get; set; }
        public int TypePurchaseWholesaleId { get; set; }
        public string TypePayment { get; set; }
        /// <summary>
        /// Nullable, so an order can be stored with no payment date; CreationTime and
        /// LastModifierTime are not nullable.
        /// </summary>
        public DateTime? PaymentDate { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime LastModifierTime { get; set; }
        public int CreationUser { get; set; }
        public int LastModifierUser { get; set; }
    }

    public class OrderWholesaleHistorical : OrderWholesale
    {
        public int WholesaleOrderId { get; set; }
    }

    public class OrderWholesaleForAdmin : OrderWholesaleHistorical
    {
        public string StoreName { get; set; }
    }

    /// <summary>
    /// Not the line type nested in RequestOrderWholesale, which has no WholesaleOrderId and arrives
    /// inside its order.
    /// </summary>
    public class OrderWholesaleDetail
    {
        public int WholesaleOrderId { get; set; }
        public int ProductId { get; set; }
        public int Quantity { get; set; }
        public double SubtotalGrossAmount { get; set; }
        public double SubtotalNetAmount { get; set; }
    }

    public class OrderWholesaleDetailByWholesaleOrderId : OrderWholesaleDetail
    {
        public int WholesaleOrderDetailId { get; set; }
        public string ProductName { get; set; }
    }

    /// <summary>
    /// A product's stock row at a warehouse; when FreeStock is set, orders are held to Quantity.
    /// </summary>
    public class StoreInventory
    {
        public int Quantity { get; set; }
        public bool FreeStock { get; set; }
    }

    public class InformationWholesale
    {
        public double Amount { get; set; }
    }

    public class PaymentDepositoWholesale
    {
        public int wholesaleOrderId { get; set; }
        /// <summary>
        /// Held as a DateTime here, while RequestSavePaymentDepositWholesale sends the payment date
        /// as a string.
        /// </summary>
        public DateTime paymentDate { get; set; }
        public string bank { get; set; }
        public string imageUrl { get; set; }
        public string operatingNumber { get; set; }
        public DateTime creationTime { get; set; }
        public DateTime lastModifierTime { get; set; }
        public int creationUser { get; set; }
        public int lastModifierUser { get; set; }
    }

    public class ResponseOrderWholesale
    {
        public string Message { get; set; }
        public bool Status { get; set; }
    }

    public class GetWholesaleOrderHistoricalPagination
    {
        public int TotalPages { get; set; }
        public int Page { get; set; }
        public int Size { get; set; }
        public List<OrderWholesaleHistorical> OrderWholesaleHistoricals { get; set; }
    }

    public class GetWholesaleOrderForAdminPagination
    {
        public int TotalPages { get; set; }
        public int Page { get; set; }
        public int Size { get; set; }
        public List<OrderWholesaleForAdmin> OrderWholesaleForAdmins { get; set; }
    }

    public class GetDetailOrderWholesalePagination
    {
        public int TotalPages { get; set; }
        public int Page { get; set; }
        public int Size { get; set; }
        public List<OrderWholesaleDetailByWholesaleOrderId> OrderWholesaleDetailByWholesaleOrderIds { get; set; }
    }
}
