using System;
using System.Collections.Generic;

namespace SailPlayPlugin.API.Modules.Features.Marketings.Requests
{
    /// <summary>
    /// Ответ расчёта маркетинговых акций заказа
    /// </summary>
    public class CalcResponseContent
    {
        /// <summary>
        /// Подарки акций
        /// </summary>
        public List<GiftProduct> Gifts { get; set; } = new();

        /// <summary>
        /// Возвращает подарки акций
        /// </summary>
        public IEnumerable<GiftProduct> GetGiftProducts() => Gifts;
    }

    /// <summary>
    /// Подарок акции
    /// </summary>
    public class GiftProduct
    {
        /// <summary>
        /// Id продуктов подарка
        /// </summary>
        public List<Guid> Skus { get; set; }

        /// <summary>
        /// Цена подарка
        /// </summary>
        public decimal? GiftPrice { get; set; }
    }
}
