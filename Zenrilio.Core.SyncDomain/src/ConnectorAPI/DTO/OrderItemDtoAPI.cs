/*
 * One line of OrderDtoAPI.Items, also passed through
 * ISyncBaseLocalDB.TranslateItemsZenrilioToSubiekt. _V2 adds PromotionValue and _V3 the prices
 * before discount and the discount; each derives from the previous one, so a base-typed collection
 * may hold any of them.
 */
using Zenrilio.ConnectorAPI.Enums;

namespace Zenrilio.ConnectorAPI.DTO
{
    public class OrderItemDtoAPI
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public decimal Amount { get; set; }
        public decimal NetPrice { get; set; }
        public decimal GrossPrice { get; set; }
        public decimal Vat { get; set; }
        public string UnitType { get; set; }
    }

    public class OrderItemDtoAPI_V2 : OrderItemDtoAPI
    {
        public decimal PromotionValue { get; set; }
    }

    public class OrderItemDtoAPI_V3 : OrderItemDtoAPI_V2
    {
        public decimal NetPriceBeforeDiscount { get; set; }
        public decimal GrossPriceBeforeDiscount { get; set; }
        public decimal GrossValueAfterDiscount { get; set; }
        /// <summary>
        /// DiscountTypeAPI has only TransactionDiscount (0), so a newly constructed item already
        /// carries that value.
        /// </summary>
        public DiscountTypeAPI DiscountType { get; set; }
        public decimal DiscountValue { get; set; }
    }
}
