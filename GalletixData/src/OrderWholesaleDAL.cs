/*
 * Persists wholesale orders, their lines and payment deposits, and keeps warehouse stock in step:
 * saving a line takes its quantity out of store_inventory, and deleting an order puts the summed
 * quantities back. An order is saved first to get its generated id, which each detail line then
 * references. Paired count and page methods back the store history, the admin list and an order's
 * lines, each page using the base LIMIT/OFFSET clause. Approvals only set a status text; no stock
 * or balance moves with them.
 */
using Dapper;
using Galletix.Data.Interfaces;
using Galletix.Entities;
using Galletix.Entities.Request;
using System.Collections.Generic;

namespace Galletix.Data
{
    public class OrderWholesaleDAL : BaseDAL, IOrderWholesaleDAL
    {
        /// <summary>
        /// Newest orders first; the id breaks ties on creation_time so pages stay stable.
        /// </summary>
        private const string Newest = " ORDER BY o.creation_time DESC, o.wholesale_order_id DESC";

        public OrderWholesaleDAL(string connectionString) : base(connectionString) { }

        public int SaveWholesaleOrder(OrderWholesale order)
        {
            // RETURNING hands back the generated key, which QueryFirst<int> reads; pass it as
            // WholesaleOrderId on each detail saved afterwards.
            return QueryFirst<int>(@"INSERT INTO wholesale_order (warehouse_id, store_id, gross_amount, net_amount, quantity, status_purchase, shipping_status,
                    type_purchase_wholesale_id, type_payment, payment_date, creation_time, last_modifier_time, creation_user, last_modifier_user)
                VALUES (@WarehouseId, @StoreId, @GrossAmount, @NetAmount, @Quantity, @StatusPurchase, @ShippingStatus,
                    @TypePurchaseWholesaleId, @TypePayment, @PaymentDate, @CreationTime, @LastModifierTime, @CreationUser, @LastModifierUser)
                RETURNING wholesale_order_id", order);
        }

        public void SaveWholesaleOrderDetail(OrderWholesaleDetail detail, int warehouseId)
        {
            // The detail's properties plus warehouseId in one parameter set, so both statements
            // below can bind from it.
            var parameters = new DynamicParameters(detail);
            parameters.Add("warehouseId", warehouseId);
            // Two statements in one command: the line is inserted, then the warehouse's stock row
            // (store_id equal to warehouseId) loses the line's quantity, so 5 units on a stock of
            // 40 leave 35. The stock is not checked here; with no inventory row for the pair the
            // update changes nothing while the line is still saved.
            Execute(@"INSERT INTO wholesale_order_detail (wholesale_order_id, product_id, quantity, subtotal_gross_amount, subtotal_net_amount)
                VALUES (@WholesaleOrderId, @ProductId, @Quantity, @SubtotalGrossAmount, @SubtotalNetAmount);
                UPDATE store_inventory SET quantity = quantity - @Quantity WHERE store_id = @warehouseId AND product_id = @ProductId", parameters);
        }

        public int CountWholesaleOrderHistorical(RequestOrderWholesaleByStore request)
        {
            // Total for the store's history pager, using the same store filter as the page below.
            return QueryFirst<int>("SELECT COUNT(*) FROM wholesale_order WHERE store_id = @StoreId", request);
        }

        public List<OrderWholesaleHistorical> GetWholesaleOrderHistorical(RequestOrderWholesaleByStore request)
        {
            // One page of the store's orders, newest first; number 2 and size 5 give rows 6 to 10.
            return Query<OrderWholesaleHistorical>("SELECT o.* FROM wholesale_order o WHERE o.store_id = @StoreId" + Newest + Page, request);
        }

        public int GetCountWholesaleOrderForAdmin(RequestOrderWholesaleByAdmin request)
        {
            // Counts every order, the set the admin page lists.
            return QueryFirst<int>("SELECT COUNT(*) FROM wholesale_order");
        }

        public List<OrderWholesaleForAdmin> GetWholesaleOrderForAdmin(RequestOrderWholesaleByAdmin request)
        {
            // Adds the store's name; the inner join leaves out orders whose store_id has no store
            // row.
            return Query<OrderWholesaleForAdmin>("SELECT o.*, s.name AS store_name FROM wholesale_order o JOIN store s ON s.store_id = o.store_id" + Newest + Page, request);
        }

        public int GetCountDetailWholesaleOrder(RequestOrderWholesaleDetailByOrderWholesaleId request)
        {
            // Total for the pager over one order's lines.
            return QueryFirst<int>("SELECT COUNT(*) FROM wholesale_order_detail WHERE wholesale_order_id = @WholesaleOrderId", request);
        }

        public List<OrderWholesaleDetailByWholesaleOrderId> GetDetailWholesaleOrder(RequestOrderWholesaleDetailByOrderWholesaleId request)
        {
            // Lines in insertion order by detail id, each with its product name from an inner join
            // with product.
            return Query<OrderWholesaleDetailByWholesaleOrderId>(@"SELECT d.*, p.name AS product_name FROM wholesale_order_detail d
                JOIN product p ON p.product_id = d.product_id
                WHERE d.wholesale_order_id = @WholesaleOrderId ORDER BY d.wholesale_order_detail_id" + Page, request);
        }

        /// <summary>
        /// The lines' quantities go back to the warehouse's stock; the order's lines and deposits go
        /// with it (ON DELETE CASCADE).
        /// </summary>
        public void DeleteOrderWholesale(RequestOrderWholesaleId request)
        {
            // The subquery sums the quantity per warehouse and product because UPDATE ... FROM
            // applies only one joined row to each inventory row; two lines of 3 and 4 units of one
            // product give back 7 in a single update. Stock is restored first because the DELETE
            // that follows removes the lines the subquery reads. An id with no order matches
            // nothing in either statement.
            Execute(@"UPDATE store_inventory i SET quantity = i.quantity + line.quantity
                FROM (SELECT o.warehouse_id, d.product_id, SUM(d.quantity) AS quantity
                    FROM wholesale_order o JOIN wholesale_order_detail d ON d.wholesale_order_id = o.wholesale_order_id
                    WHERE o.wholesale_order_id = @WholesaleOrderId GROUP BY o.warehouse_id, d.product_id) line
                WHERE i.store_id = line.warehouse_id AND i.product_id = line.product_id;
                DELETE FROM wholesale_order WHERE wholesale_order_id = @WholesaleOrderId", request);
        }

        public void ApproveOrderWholesale(RequestOrderWholesaleId request)
        {
            // Sets only the purchase status text; stock already left when the lines were saved,
            // and an unknown id updates no row.
            Execute("UPDATE wholesale_order SET status_purchase = 'Aprobado' WHERE wholesale_order_id = @WholesaleOrderId", request);
        }

        public void ApproveShippingStatus(RequestOrderWholesaleId request)
        {
            // Sets the shipping status on its own, apart from the purchase status.
            Execute("UPDATE wholesale_order SET shipping_status = 'Aprobado' WHERE wholesale_order_id = @WholesaleOrderId", request);
        }

        public void SavePaymentDepositWholesale(PaymentDepositoWholesale deposit)
        {
            // Inserts the deposit and copies its payment date onto the order, so a second deposit
            // overwrites the date the first one set; parameters bind to the deposit's properties
            // by name.
            Execute(@"INSERT INTO payment_deposit_wholesale (wholesale_order_id, payment_date, bank, image_url, operating_number,
                    creation_time, last_modifier_time, creation_user, last_modifier_user)
                VALUES (@wholesaleOrderId, @paymentDate, @bank, @imageUrl, @operatingNumber,
                    @creationTime, @lastModifierTime, @creationUser, @lastModifierUser);
                UPDATE wholesale_order SET payment_date = @paymentDate WHERE wholesale_order_id = @wholesaleOrderId", deposit);
        }
    }
}
