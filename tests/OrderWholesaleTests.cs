/*
 * Checks OrderWholesaleManager against a live test database seeded by the constructor, reading the
 * results back with raw SQL. Each test saves orders through the Order helper or a direct SaveOrder
 * call, then asserts on order rows, detail rows and warehouse stock. Later tests build on saved
 * orders to check paging, deletion, approval and deposit recording. Identity values are asserted
 * directly, so each test relies on a fresh database whose keys start at 1.
 */
using Galletix.Data;
using Galletix.Domain;
using Galletix.Entities.Request;
using System.Linq;
using Xunit;
using Line = Galletix.Entities.Request.RequestOrderWholesale.OrderWholesaleDetail;

namespace Galletix.Tests
{
    public class OrderWholesaleTests : DatabaseTest
    {
        /// <summary>
        /// Wired to the same connection string as the seeding in the constructor, so the manager
        /// sees the seeded rows.
        /// </summary>
        private readonly OrderWholesaleManager _manager;
        /// <summary>
        /// Reused by every test that acts on the first saved order, whose key is 1 in a fresh
        /// database.
        /// </summary>
        private readonly RequestOrderWholesaleId _order1 = new() { WholesaleOrderId = 1 };

        /// <summary>
        /// Store 1 is the warehouse: 10 of product 1, held to that stock, and 5 of product 2, not held.
        /// Store 2 orders from it, with a balance of 100.
        /// </summary>
        public OrderWholesaleTests(DatabaseFixture fixture) : base(fixture)
        {
            _manager = new OrderWholesaleManager(new OrderWholesaleDAL(ConnectionString), new StoreInventoryDAL(ConnectionString), new StoreDAL(ConnectionString));
            // The commission_wholesale row is period 1, store 2, amount 100, which is the balance
            // that type 4 orders draw on.
            Execute(@"INSERT INTO store (name) VALUES ('Almacen'), ('Tienda');
                INSERT INTO product (name) VALUES ('Galleta'), ('Caja');
                INSERT INTO store_inventory VALUES (1, 1, 10, true), (1, 2, 5, false);
                INSERT INTO commission_period (name) VALUES ('Periodo 1');
                INSERT INTO commission_wholesale VALUES (1, 2, 100)");
        }

        /// <summary>
        /// Prices each unit at 12 gross and 10 net and sums the header totals from the lines, so
        /// header and lines always agree; for example, lines (1, 4) and (2, 8) give a net of 120
        /// and a quantity of 12. Only the response's Status is returned.
        /// </summary>
        private bool Order(int type, params (int ProductId, int Quantity)[] lines)
        {
            var details = lines.Select(l => new Line { ProductId = l.ProductId, Quantity = l.Quantity, SubtotalGrossAmount = l.Quantity * 12, SubtotalNetAmount = l.Quantity * 10 }).ToList();
            return _manager.SaveOrder(new RequestOrderWholesale
            {
                WarehouseId = 1, StoreId = 2, TypePurchaseWholesaleId = type, StatusPurchase = "Evaluación", TypePayment = "Deposito", orderWholesaleDetail = details,
                GrossAmount = details.Sum(d => d.SubtotalGrossAmount), NetAmount = details.Sum(d => d.SubtotalNetAmount), Quantity = details.Sum(d => d.Quantity)
            }).Status;
        }

        /// <summary>
        /// Ordered by product_id, so index 0 is product 1 (held) and index 1 is product 2 (not
        /// held).
        /// </summary>
        private int[] Stock() => Rows<int>("SELECT quantity FROM store_inventory ORDER BY product_id").ToArray();

        [Fact]
        public void SaveOrder_SavesTheOrderAndItsLines_AndTakesThemOffTheStock()
        {
            // Product 2 is asked for 8 while only 5 are stocked; it is not held, so the order
            // still goes through.
            Assert.True(Order(2, (1, 4), (2, 8)));

            Assert.Equal(new[] { (2, 120.0, 12) }, Rows<(int, double, int)>("SELECT type_purchase_wholesale_id, net_amount, quantity FROM wholesale_order"));
            Assert.Equal(new[] { 1, 1 }, Rows<int>("SELECT wholesale_order_id FROM wholesale_order_detail"));
            // 10 - 4 = 6 for product 1, and 5 - 8 = -3 for product 2, which may go below zero.
            Assert.Equal(new[] { 6, -3 }, Stock());
        }

        [Fact]
        public void SaveOrder_LineAboveAHeldStock_RefusesTheWholeOrder()
        {
            // The first line, for the unheld product 2, would pass on its own. The unchanged stock
            // asserted below shows that no line is applied when any line exceeds a held stock.
            var response = _manager.SaveOrder(new RequestOrderWholesale { WarehouseId = 1, StoreId = 2, TypePurchaseWholesaleId = 2, orderWholesaleDetail = new() { new Line { ProductId = 2, Quantity = 1 }, new Line { ProductId = 1, Quantity = 11 } } });

            // The message reports the held stock of 10 as the largest quantity allowed.
            Assert.Equal((false, "Actualmente no contamos con Stock suficiente del producto, la cantida máxima permitida es de: 10 unidad(es)"), (response.Status, response.Message));
            Assert.Empty(Rows<int>("SELECT wholesale_order_id FROM wholesale_order"));
            Assert.Equal(new[] { 10, 5 }, Stock());
        }

        [Fact]
        public void SaveOrder_BalanceAndAdditional_WithinTheBalanceIsOneType1Order_AboveItIsSplitInTwo()
        {
            // A net of 50 is within the balance of 100, so the whole order is saved as type 1.
            Assert.True(Order(4, (2, 5)));
            // The balance left is 50; the 100 asked for is split by the manager's rule, ceil(100 / 50) = 2 units from the balance.
            Assert.True(Order(4, (1, 10)));

            // With a balance of 5 left, ceil(20 / 5) = 4 is more than the line's 2 units: the line goes whole to the balance, and no empty part is saved.
            Execute("UPDATE commission_wholesale SET amount = 75");
            // The type 1 orders saved so far net 50 + 20 = 70, so an amount of 75 leaves the
            // balance of 5 used here.
            Assert.True(Order(4, (2, 2)));

            // The second order of 10 units appears as a type 1 part of 2 units (net 20) and a type
            // 2 part of the remaining 8 units (net 80).
            Assert.Equal(new[] { (1, 50.0, 5), (1, 20.0, 2), (2, 80.0, 8), (1, 20.0, 2) },
                Rows<(int, double, int)>("SELECT type_purchase_wholesale_id, net_amount, quantity FROM wholesale_order ORDER BY wholesale_order_id"));
        }

        [Fact]
        public void GetWholesaleOrderHistorical_ReturnsTheStoresOrdersNewestFirst()
        {
            Order(2, (1, 1));
            Order(2, (1, 2));

            // Page 1 with size 1 over two orders gives 2 pages. Newest first means the page holds
            // order 2, whose single unit nets 2 × 10 = 20.
            var page = _manager.GetWholesaleOrderHistorical(new RequestOrderWholesaleByStore { StoreId = 2, number = 1, size = 1 });

            Assert.Equal((2, 2, 20.0), (page.TotalPages, page.OrderWholesaleHistoricals.Single().WholesaleOrderId, page.OrderWholesaleHistoricals.Single().NetAmount));
        }

        [Fact]
        public void GetWholesaleOrderForAdmin_ReturnsEveryOrderWithItsStore()
        {
            Order(2, (1, 1));
            Order(2, (1, 2));

            // Page 2 with size 1 holds order 1, so the admin list also puts the newer order first.
            var page = _manager.GetWholesaleOrderForAdmin(new RequestOrderWholesaleByAdmin { number = 2, size = 1 });

            Assert.Equal((2, 1, "Tienda"), (page.TotalPages, page.OrderWholesaleForAdmins.Single().WholesaleOrderId, page.OrderWholesaleForAdmins.Single().StoreName));
        }

        [Fact]
        public void GetDetailWholesaleOrder_ReturnsTheOrdersLinesWithTheProduct()
        {
            Order(2, (1, 1), (2, 3));

            // Page 2 with size 1 holds the second line saved, which is product 2 with 3 units.
            var page = _manager.GetDetailWholesaleOrder(new RequestOrderWholesaleDetailByOrderWholesaleId { WholesaleOrderId = 1, number = 2, size = 1 });

            Assert.Equal((2, "Caja", 3), (page.TotalPages, page.OrderWholesaleDetailByWholesaleOrderIds.Single().ProductName, page.OrderWholesaleDetailByWholesaleOrderIds.Single().Quantity));
        }

        [Fact]
        public void DeleteOrderWholesale_PutsTheStockBack_AndDeletesTheOrder()
        {
            Order(2, (1, 4));
            // A deposit is recorded first, so the delete must also remove the
            // payment_deposit_wholesale row.
            Assert.True(_manager.SavePaymentDepositWholesale(new RequestSavePaymentDepositWholesale { wholesaleOrderId = 1, paymentDate = "01/12/2026" }).Status);

            Assert.True(_manager.DeleteOrderWholesale(_order1).Status);

            // The 4 units taken from product 1 are returned, bringing it back to 10.
            Assert.Equal(new[] { 10, 5 }, Stock());
            Assert.Equal(0, Rows<int>("SELECT (SELECT COUNT(*) FROM wholesale_order) + (SELECT COUNT(*) FROM wholesale_order_detail) + (SELECT COUNT(*) FROM payment_deposit_wholesale)").Single());
        }

        [Fact]
        public void ApproveOrderWholesale_And_ApproveShippingStatus_SetAprobado()
        {
            Order(2, (1, 1));

            Assert.True(_manager.ApproveOrderWholesale(_order1).Status);
            Assert.True(_manager.ApproveShippingStatus(_order1).Status);

            Assert.Equal(("Aprobado", "Aprobado"), Rows<(string, string)>("SELECT status_purchase, shipping_status FROM wholesale_order").Single());
        }

        [Fact]
        public void SavePaymentDepositWholesale_SavesTheDepositAndTheOrdersPaymentDate_OnlyForADateInDdMmYyyy()
        {
            Order(2, (1, 1));

            // A year-first date is refused, and no deposit row is written.
            Assert.False(_manager.SavePaymentDepositWholesale(new RequestSavePaymentDepositWholesale { wholesaleOrderId = 1, paymentDate = "2026-12-25" }).Status);
            Assert.Empty(Rows<int>("SELECT wholesale_order_id FROM payment_deposit_wholesale"));

            Assert.True(_manager.SavePaymentDepositWholesale(new RequestSavePaymentDepositWholesale { wholesaleOrderId = 1, paymentDate = "25/12/2026", bank = "BCP", operatingNumber = "123" }).Status);
            // The day-first input is stored on the order as a date, and the cast to text shows it
            // in ISO form.
            Assert.Equal(("BCP", "2026-12-25"), Rows<(string, string)>("SELECT d.bank, o.payment_date::date::text FROM payment_deposit_wholesale d JOIN wholesale_order o USING (wholesale_order_id)").Single());
        }
    }
}
