/*
 * Groups the document settings attached to an order: warehouse, price level, starting document
 * type and category, currency, number extension, payment type, optional payment method id, note
 * and delivery way.
 */
using Zenrilio.Core.SyncDomain.Enums;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class OrderDocumentInfoDto
    {
        public int WarehouseId { get; set; }
        public int PriceLevelId { get; set; }
        public StartingDocumentType StartingDocumentType { get; set; }
        public int StartingDocumentCategoryId { get; set; }
        public string Currency { get; set; }
        public string StartingNumberExtension { get; set; }
        public PaymentType PaymentType { get; set; }
        public int? StartingDocumentPaymentMethodId { get; set; }
        public string Note { get; set; }
        public string DeliveryWayName { get; set; }
    }
}
