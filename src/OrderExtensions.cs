using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using SailPlayPlugin.API.Modules.Features.Marketings.Requests;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace SailPlayPlugin.App.Extensions.Order
{
    /// <summary>
    /// Методы расширения заказа
    /// </summary>
    public static class OrderExtensions
    {
        private static readonly ConcurrentDictionary<Guid, CalcResponseContent> CalcData = new();

        /// <summary>
        /// Возвращает заказ в том виде, в каком его сейчас перечисляет хост
        /// </summary>
        public static IOrder GetCurrentVersion(this IOrder order) =>
            PluginContext.Operations.GetOrders(false, false).Single(x => x.Id == order.Id);

        /// <summary>
        /// Проставляет позиции заказа признак подарка
        /// </summary>
        public static void SetPositionAsGift(this IOrder order, Guid itemId, IOperationService operationService)
        {
            var session = operationService.CreateEditSession();
            session.MarkItemAsGift(itemId, order);
            session.SubmitChanges(operationService);
        }

        /// <summary>
        /// Сохраняет для заказа ответ расчёта маркетинговых акций
        /// </summary>
        public static void SetMarketingActionCalcData(this IOrder order, CalcResponseContent calcData) =>
            CalcData[order.Id] = calcData;

        /// <summary>
        /// Возвращает ответ расчёта маркетинговых акций заказа или null
        /// </summary>
        public static CalcResponseContent GetMarketingActionCalcData(this IOrder order) =>
            CalcData.TryGetValue(order.Id, out var calcData) ? calcData : null;
    }
}
