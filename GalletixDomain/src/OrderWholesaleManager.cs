/*
 * Saves wholesale orders for a store and forwards order listings and status changes to the data
 * layers. SaveOrder first checks stock for each line in the warehouse. For orders of type
 * SaldoyAdicional, it then compares the net amount with the store's available amount from
 * IStoreDAL and either relabels the order or splits it into two orders through
 * GroupRequestOrderWholesale. Every order, split or not, is written by SaveOrderWholesale as a
 * header followed by its detail lines, which need the id returned for the header. The remaining
 * public methods report exceptions as Status false together with the exception message.
 */
using Galletix.Data.Interfaces;
using Galletix.Entities;
using Galletix.Entities.Request;
using Galletix.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Galletix.Domain
{
    public class OrderWholesaleManager
    {
        private readonly IOrderWholesaleDAL _orderWholesaleDAL;
        private readonly IStoreInventoryDAL _storeInventoryDAL;
        private readonly IStoreDAL _storeDAL;

        public OrderWholesaleManager(IOrderWholesaleDAL orderWholesaleDAL,
                                IStoreInventoryDAL storeInventoryDAL,
                                IStoreDAL storeDAL)
        {
            _orderWholesaleDAL = orderWholesaleDAL;
            _storeInventoryDAL = storeInventoryDAL;
            _storeDAL = storeDAL;
        }

        /// <summary>
        /// Returns Status false with a message when stock is short or when any step throws. Split
        /// parts are saved one after another, with the available-amount part first.
        /// </summary>
        public ResponseOrderWholesale SaveOrder(RequestOrderWholesale orderWholesale)
        {
            try
            {
                var orderWholesale_detail = orderWholesale.orderWholesaleDetail;
                bool hasOutOfStock = false;
                string message = "";

                // Lines are checked in order and the loop stops at the first short line, so the
                // message gives that line's stock only.
                for (int i = 0; i < orderWholesale_detail.Count; i++)
                {
                    var stock = _storeInventoryDAL.GetStockForProductAndStore(orderWholesale_detail[i].ProductId, orderWholesale.WarehouseId);
                    // The stock limit applies only when FreeStock is true; otherwise any quantity
                    // passes. Example: 5 in stock and 8 requested rejects the order with a stated
                    // maximum of 5.
                    if (stock.FreeStock && stock.Quantity < orderWholesale_detail[i].Quantity)
                    {
                        hasOutOfStock = true;
                        message = $"Actualmente no contamos con Stock suficiente del producto, la cantida máxima permitida es de: {stock.Quantity} unidad(es)";
                        break;
                    }
                }

                if (hasOutOfStock)
                {
                    return new ResponseOrderWholesale { Message = message, Status = false };
                }

                // For SaldoyAdicional orders the store's available amount decides the path. An
                // order whose NetAmount exceeds it is split, and one within it is saved whole as
                // SaldoDisponible.
                if (orderWholesale.TypePurchaseWholesaleId == (int)Enumerators.TypePurchase.SaldoyAdicional)
                {
                    var informationWholesales = _storeDAL.GetIndexInformationWholesale(orderWholesale.StoreId);
                    if (orderWholesale.NetAmount > informationWholesales.Amount)
                    {
                        var parts = GroupRequestOrderWholesale(orderWholesale, informationWholesales);
                        foreach (var part in parts)
                        {
                            SaveOrderWholesale(part);
                        }
                    }
                    else
                    {
                        // The type is changed on the caller's own request object before saving, so
                        // the caller sees the new type afterwards.
                        orderWholesale.TypePurchaseWholesaleId = (int)Enumerators.TypePurchase.SaldoDisponible;
                        SaveOrderWholesale(orderWholesale);
                    }
                }
                else
                {
                    SaveOrderWholesale(orderWholesale);
                }
                return new ResponseOrderWholesale { Message = "Successful purchase", Status = true };
            }
            catch (Exception ex)
            {
                // The exception's own message is returned to the caller as the response message.
                return new ResponseOrderWholesale { Message = ex.Message, Status = false };
            }
        }

        /// <summary>
        /// Splits an order into a part paid from the available amount (request1, SaldoDisponible)
        /// and an additional purchase (request2, CompraAdicional). Each line is measured on its own
        /// against the full Amount, not against what earlier lines used. A line may go whole into
        /// either part or be divided between both. Parts with no lines are dropped, so the result
        /// holds one or two orders, request1 first.
        /// </summary>
        private List<RequestOrderWholesale> GroupRequestOrderWholesale(RequestOrderWholesale orderWholesale, InformationWholesale informationWholesale)
        {
            var orders = new List<RequestOrderWholesale>();
            var request1 = new RequestOrderWholesale();
            var request2 = new RequestOrderWholesale();
            request1.orderWholesaleDetail = new List<RequestOrderWholesale.OrderWholesaleDetail>();
            request2.orderWholesaleDetail = new List<RequestOrderWholesale.OrderWholesaleDetail>();

            foreach (var item in orderWholesale.orderWholesaleDetail)
            {
                // The units for request1 are SubtotalNetAmount divided by Amount, rounded up and
                // capped at the line quantity. Example: net 300, Amount 100 and quantity 10 give
                // 3, so 3 units go to request1 and 7 to request2. With quantity 2, the cap gives 2
                // and the whole line goes to request1.
                var balanceQuantity = Math.Min((int)Math.Ceiling(item.SubtotalNetAmount / informationWholesale.Amount), item.Quantity);
                // A zero or negative result, as from a zero net subtotal, sends the whole line to
                // the additional part.
                if (balanceQuantity > 0)
                {
                    if (balanceQuantity == item.Quantity)
                    {
                        request1.orderWholesaleDetail.Add(item);
                    }
                    else
                    {
                        // Subtotals are split by unit price times quantity. Continuing the example
                        // with gross 500 and net 300, request1 gets 150 gross and 90 net, and
                        // request2 gets 350 gross and 210 net, which add back to the original
                        // line.
                        var detail1 = new RequestOrderWholesale.OrderWholesaleDetail
                        {
                            ProductId = item.ProductId,
                            Quantity = balanceQuantity,
                            SubtotalGrossAmount = (item.SubtotalGrossAmount / item.Quantity) * balanceQuantity,
                            SubtotalNetAmount = (item.SubtotalNetAmount / item.Quantity) * balanceQuantity
                        };
                        request1.orderWholesaleDetail.Add(detail1);
                        var additionalQuantity = item.Quantity - balanceQuantity;
                        var detail2 = new RequestOrderWholesale.OrderWholesaleDetail
                        {
                            ProductId = item.ProductId,
                            Quantity = additionalQuantity,
                            SubtotalGrossAmount = (item.SubtotalGrossAmount / item.Quantity) * additionalQuantity,
                            SubtotalNetAmount = (item.SubtotalNetAmount / item.Quantity) * additionalQuantity
                        };
                        request2.orderWholesaleDetail.Add(detail2);
                    }
                }
                else
                {
                    request2.orderWholesaleDetail.Add(item);
                }
            }

            // Totals are recomputed from the lines that landed in each part, not copied from the
            // original header amounts.
            request1.GrossAmount = request1.orderWholesaleDetail.Sum(s => s.SubtotalGrossAmount);
            request1.NetAmount = request1.orderWholesaleDetail.Sum(s => s.SubtotalNetAmount);
            request1.Quantity = request1.orderWholesaleDetail.Sum(s => s.Quantity);
            request1.WarehouseId = orderWholesale.WarehouseId;
            request1.StoreId = orderWholesale.StoreId;
            // The available-amount part always starts in 'Evaluación' with payment 'Saldo
            // Disponible', whatever status and payment the original order carried.
            request1.StatusPurchase = "Evaluación";
            request1.TypePurchaseWholesaleId = (int)Enumerators.TypePurchase.SaldoDisponible;
            request1.TypePayment = "Saldo Disponible";
            if (request1.orderWholesaleDetail.Count > 0) orders.Add(request1);


            request2.GrossAmount = request2.orderWholesaleDetail.Sum(s => s.SubtotalGrossAmount);
            request2.NetAmount = request2.orderWholesaleDetail.Sum(s => s.SubtotalNetAmount);
            request2.Quantity = request2.orderWholesaleDetail.Sum(s => s.Quantity);
            request2.WarehouseId = orderWholesale.WarehouseId;
            request2.StoreId = orderWholesale.StoreId;
            // The additional part keeps the original order's purchase status and payment type.
            request2.StatusPurchase = orderWholesale.StatusPurchase;
            request2.TypePurchaseWholesaleId = (int)Enumerators.TypePurchase.CompraAdicional;
            request2.TypePayment = orderWholesale.TypePayment;
            if (request2.orderWholesaleDetail.Count > 0) orders.Add(request2);

            return orders;
        }

        /// <summary>
        /// Writes the header first because the detail rows need the order id it returns. Each
        /// detail is then saved with the header's warehouse id.
        /// </summary>
        private void SaveOrderWholesale(RequestOrderWholesale orderWholesale)
        {
            var translateOrder = this.TranslateOrder(orderWholesale);
            var resultOrderId = this._orderWholesaleDAL.SaveWholesaleOrder(translateOrder);
            var translateDetailOrder = this.TranslateDetailOrder(orderWholesale, resultOrderId);
            foreach (var item in translateDetailOrder)
            {
                _orderWholesaleDAL.SaveWholesaleOrderDetail(item, translateOrder.WarehouseId);
            }
        }

        /// <summary>
        /// Maps the request to an order header with shipping status 'Pendiente' and no payment
        /// date. The store id serves as both the creating and the modifying user.
        /// </summary>
        private OrderWholesale TranslateOrder(RequestOrderWholesale orderWholesale)
        {
            var orderWholesales = new OrderWholesale
            {
                WarehouseId = orderWholesale.WarehouseId,
                GrossAmount = orderWholesale.GrossAmount,
                NetAmount = orderWholesale.NetAmount,
                Quantity = orderWholesale.Quantity,
                StoreId = orderWholesale.StoreId,
                StatusPurchase = orderWholesale.StatusPurchase,
                ShippingStatus = "Pendiente",
                TypePurchaseWholesaleId = orderWholesale.TypePurchaseWholesaleId,
                TypePayment = orderWholesale.TypePayment,
                PaymentDate = null,
                CreationTime = DateTime.Now,
                LastModifierTime = DateTime.Now,
                CreationUser = orderWholesale.StoreId,
                LastModifierUser = orderWholesale.StoreId
            };

            return orderWholesales;
        }

        private List<OrderWholesaleDetail> TranslateDetailOrder(RequestOrderWholesale orderWholesale, int orderWholesaleId)
        {
            var orderDetailWholesale = orderWholesale.orderWholesaleDetail.Select(x => new OrderWholesaleDetail
            {
                WholesaleOrderId = orderWholesaleId,
                Quantity = x.Quantity,
                ProductId = x.ProductId,
                SubtotalGrossAmount = x.SubtotalGrossAmount,
                SubtotalNetAmount = x.SubtotalNetAmount
            }).ToList();

            return orderDetailWholesale;
        }

        /// <summary>
        /// Uses the same paging as the other listings: the row count divided by request.size,
        /// rounded up. For example, 21 rows at size 10 give 3 pages; size must be positive.
        /// </summary>
        public GetWholesaleOrderHistoricalPagination GetWholesaleOrderHistorical(RequestOrderWholesaleByStore request)
        {
            var count = _orderWholesaleDAL.CountWholesaleOrderHistorical(request) / (double)request.size;

            return new GetWholesaleOrderHistoricalPagination
            {
                TotalPages = (int)Math.Ceiling(count),
                Page = request.number,
                Size = request.size,
                OrderWholesaleHistoricals = _orderWholesaleDAL.GetWholesaleOrderHistorical(request)

            };

        }

        /// <summary>
        /// Pages the admin view of wholesale orders with the same rounded-up count rule.
        /// </summary>
        public GetWholesaleOrderForAdminPagination GetWholesaleOrderForAdmin(RequestOrderWholesaleByAdmin request)
        {
            var count = _orderWholesaleDAL.GetCountWholesaleOrderForAdmin(request) / (double)request.size;

            return new GetWholesaleOrderForAdminPagination
            {
                TotalPages = (int)Math.Ceiling(count),
                Page = request.number,
                Size = request.size,
                OrderWholesaleForAdmins = _orderWholesaleDAL.GetWholesaleOrderForAdmin(request)
            };

        }

        /// <summary>
        /// Pages the detail lines of one wholesale order with the same rounded-up count rule.
        /// </summary>
        public GetDetailOrderWholesalePagination GetDetailWholesaleOrder(RequestOrderWholesaleDetailByOrderWholesaleId request)
        {
            var count = _orderWholesaleDAL.GetCountDetailWholesaleOrder(request) / (double)request.size;

            return new GetDetailOrderWholesalePagination
            {
                TotalPages = (int)Math.Ceiling(count),
                Page = request.number,
                Size = request.size,
                OrderWholesaleDetailByWholesaleOrderIds = _orderWholesaleDAL.GetDetailWholesaleOrder(request)

            };

        }

        /// <summary>
        /// Forwards the deletion to the data layer. Message stays unset on success and holds the
        /// exception text on failure, as in the approval methods below.
        /// </summary>
        public ResponseOrderWholesale DeleteOrderWholesale(RequestOrderWholesaleId request)
        {
            ResponseOrderWholesale response = new ResponseOrderWholesale();

            try
            {
                //Eliminar Pedido
                _orderWholesaleDAL.DeleteOrderWholesale(request);

                response.Status = true;
            }
            catch (Exception ex)
            {
                response.Message = ex.Message;
                response.Status = false;
            }
            return response;

        }

        public ResponseOrderWholesale ApproveOrderWholesale(RequestOrderWholesaleId request)
        {
            ResponseOrderWholesale response = new ResponseOrderWholesale();

            try
            {
                //Aprobar Pedido
                _orderWholesaleDAL.ApproveOrderWholesale(request);

                response.Status = true;
            }
            catch (Exception ex)
            {
                response.Message = ex.Message;
                response.Status = false;
            }
            return response;

        }

        /// <summary>
        /// Builds the deposit record first, so a paymentDate that cannot be parsed also ends up
        /// here as a failed response.
        /// </summary>
        public ResponseOrderWholesale SavePaymentDepositWholesale(RequestSavePaymentDepositWholesale request)
        {
            ResponseOrderWholesale response = new ResponseOrderWholesale();

            try
            {
                //Guardar Pago Deposito Wholesale
                _orderWholesaleDAL.SavePaymentDepositWholesale(TranslateSavePaymentDepositWholesale(request));

                response.Status = true;
            }
            catch (Exception ex)
            {
                response.Message = ex.Message;
                response.Status = false;
            }
            return response;

        }

        /// <summary>
        /// paymentDate must be day, month and four-digit year separated by slashes. Any other form
        /// makes ParseExact throw FormatException. InvariantCulture keeps the parse independent of
        /// the server's regional settings.
        /// </summary>
        private PaymentDepositoWholesale TranslateSavePaymentDepositWholesale(RequestSavePaymentDepositWholesale request)
        {
            var paymentDepositoWholesale = new PaymentDepositoWholesale
            {
                wholesaleOrderId = request.wholesaleOrderId,
                paymentDate = DateTime.ParseExact(request.paymentDate, "dd/MM/yyyy", CultureInfo.InvariantCulture),
                bank = request.bank,
                imageUrl = request.imageUrl,
                operatingNumber = request.operatingNumber,
                creationTime = DateTime.Now,
                lastModifierTime = DateTime.Now,
                creationUser = 1,
                lastModifierUser = 1
            };

            return paymentDepositoWholesale;
        }

        public ResponseOrderWholesale ApproveShippingStatus(RequestOrderWholesaleId request)
        {
            ResponseOrderWholesale response = new ResponseOrderWholesale();

            try
            {
                //Aprobar Estado de Envío
                _orderWholesaleDAL.ApproveShippingStatus(request);

                response.Status = true;
            }
            catch (Exception ex)
            {
                response.Message = ex.Message;
                response.Status = false;
            }
            return response;

        }

    }
}
