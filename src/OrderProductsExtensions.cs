/*
 * Extension methods on IOrder that add items to an order through edit sessions of the Resto Front
 * API. One adds a single preference product. The other reads gift products from the order's
 * marketing-action calculation data and adds each SKU as a gift item at the gift price. Every
 * addition follows the same path: create an edit session, add the item for the order's first
 * guest, submit it, then read the order again. The IOrder passed in does not reflect the changes,
 * so callers must use the returned order.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Serilog;
using SailPlayPlugin.App.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Orders.GuestBlocks;
using SailPlayPlugin.API.Modules.Features.Marketings.Requests;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;

namespace SailPlayPlugin.App.Extensions.Order
{
    /// <summary>
    /// Методы расширения для работы с товарами заказа
    /// </summary>
    public static class OrderProductsExtensions
    {
        /// <summary>
        /// Выполняет добавления служебного блюда в заказ SailPlay
        /// </summary>
        /// <param name="order">Заказ</param>
        /// <param name="productId">Id блюда</param>
        public static IOrder AddSailPlayPreferenceProduct(this IOrder order, Guid productId, IOperationService operationService = null)
        {
            try
            {
                // A null service falls back to the plugin context. The product lookup,
                // notifications and the final reload below always go through
                // PluginContext.Operations, whatever service is passed.
                operationService = operationService ?? PluginContext.Operations;

                var product = PluginContext.Operations.GetProductById(productId);

                // Takes the first guest. This is null when the order has no guests.
                var guest = order.Guests.AsEnumerable().FirstOrDefault();

                //Создаем редактор
                var session = operationService.CreateEditSession();

                // Adds exactly one unit of the product at its regular price.
                session.AddOrderProductItem(1, product, order, guest);

                //Сохраняем изменения в редакторе
                session.SubmitChanges(operationService);

                // The product name is inserted into a localized "dish added" message.
                PluginContext.Operations.AddNotificationMessage(string.Format(CultureHelper.GetCultureString("string_dish_been_added"), product?.Name));
            }
            catch (EntityNotFoundException exception)
            {
                // A missing product is only a warning. The user still sees the same generic
                // failure message as in the other catch blocks.
                Log.Warning("When adding a gift item, no product was found with {ProductId}. Error: {ErrorMessage}",
                    productId, exception.Message);

                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_add_position"));
            }
            catch (ConstraintViolationException exception)
            {
                Log.Error(exception, exception.Message);

                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_add_position"));
            }
            catch (Exception exception)
            {
                Log.Error(exception, exception.Message);

                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_add_position"));
            }

            // Every path, success or failure, ends by re-reading the order by Id. Single throws
            // unless exactly one open order has that Id.
            return PluginContext.Operations.GetOrders(false, false).Single(x => x.Id == order?.Id);
        }

        /// <summary>
        /// Выполняет обработку нулевых позиций из блоков маркетинговых акций 
        /// </summary>
        /// <param name="order">Заказ</param>
        /// <returns></returns>
        public static IOrder ProcessingAddingGiftsToOrder(this IOrder order, IOperationService operationService = null)
        {
            try
            {
                var calcResponseContent = order.GetMarketingActionCalcData();

                operationService = operationService ?? PluginContext.Operations;

                // Flattens the gift items into (Sku, Price) pairs, using a price of zero when
                // GiftPrice is null. An item with null Skus contributes nothing, and null calc
                // data skips the whole chain. Example: one gift with two SKUs and a GiftPrice of 5
                // gives two additions of amount 1 at price 5.
                calcResponseContent?
                    .GetGiftProducts()
                    .SelectMany(item => item?.Skus?.Select(sku => new { Sku = sku, Price = item?.GiftPrice ?? decimal.Zero })
                    ?? Enumerable.Empty<object>())
                    .ToList<dynamic>()
                    .ForEach(item =>
                    {
                        try
                        {
                            // Sku is read from a dynamic object, so the product lookup is bound at
                            // runtime.
                            IProduct product = operationService.GetProductById(item.Sku);

                            // Reassigning order lets each later SKU be added to the version that
                            // the previous addition returned.
                            order = order.AddOrderProductGiftItem(product, 1, (decimal)item.Price, operationService);
                        }
                        catch (EntityNotFoundException ex)
                        {
                            // A failure on one SKU is logged, and the loop moves on to the
                            // remaining SKUs.
                            Log.Warning("Product with id:{ProductId} not found: {ErrorMessage}", item.Sku, ex.Message);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, "Product with id:{ProductId} could not be added: {ErrorMessage}", item.Sku, ex.Message);
                        }
                    });
            }
            catch (Exception ex)
            {
                // On an outer failure, the order is returned as last reassigned, with any gifts
                // already added.
                Log.Error(ex, ex.Message);
            }

            return order;
        }

        /// <summary>
        /// Выполняет добавление подарочной позиции продукта в заказ
        /// </summary>
        /// <param name="order">Заказ</param>
        /// <param name="product">Продукт</param>
        /// <param name="amount">Количество продукта</param>
        /// <returns></returns>
        public static IOrder AddOrderProductGiftItem(this IOrder order, IProduct product, decimal amount, decimal? price = default, IOperationService operationService = null)
        {
            if (order == null)
                throw new ArgumentNullException(nameof(order));

            if (product == null)
                throw new ArgumentNullException(nameof(product));

            // A null price becomes zero, which makes the item free by default.
            price = price ?? decimal.Zero;

            operationService = operationService ?? PluginContext.Operations;

            // The Id is generated here so the same position can be found again by
            // SetPositionAsGift after submit.
            var itemId = Guid.NewGuid(); //Идентификатор позиции

            // The guest is taken from the order as passed in, before the refresh below.
            var guest = order.Guests.AsEnumerable().FirstOrDefault(); //Получаем первого гостя заказа

            //Получаем свежую версию заказа
            order = order.GetCurrentVersion();

            //Создаем редактор заказа
            IEditSession session = operationService.CreateEditSession();

            // The unit price overrides the product's own price for this position.
            session.AddOrderProductItem(itemId, amount, product, order, guest, unitPrice: price);

            session.SubmitChanges(operationService);

            //Проставляем признак того, что позиций в заказе - подарок
            order.SetPositionAsGift(itemId, operationService);

            // Re-read the order so the gift flag set above is visible to the caller.
            return order.GetCurrentVersion();
        }
    }
}
