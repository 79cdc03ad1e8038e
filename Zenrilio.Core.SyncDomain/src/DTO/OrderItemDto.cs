/*
 * Holds one order line: quantity, unit, VAT, net and gross prices before and after discount, and a
 * discount given as a DiscountTypeAPI kind plus a value. No member derives one price from another,
 * so keeping them consistent rests on whoever fills the object; unlike the synced DTOs it has its
 * own Id.
 */
using Zenrilio.ConnectorAPI.Enums;

namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// Pozycja zamówienia; ProductId to identyfikator towaru w sklepie.
    /// </summary>
    public class OrderItemDto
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
        public decimal PromotionValue { get; set; }
        public decimal NetPriceBeforeDiscount { get; set; }
        public decimal GrossPriceBeforeDiscount { get; set; }
        public decimal GrossValueAfterDiscount { get; set; }
        public DiscountTypeAPI DiscountType { get; set; }
        public decimal DiscountValue { get; set; }
    }
}
