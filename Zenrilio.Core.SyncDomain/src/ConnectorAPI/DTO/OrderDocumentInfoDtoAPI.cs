using Zenrilio.ConnectorAPI.Enums;

namespace Zenrilio.ConnectorAPI.DTO
{
    /// <summary>
    /// How the ERP document for an order is made; the connector replaces the shop ids with ERP ids.
    /// </summary>
    public class OrderDocumentInfoDtoAPI
    {
        public int WarehouseId { get; set; }
        public int PriceLevelId { get; set; }
        public StartingDocumentTypeAPI StartingDocumentType { get; set; }
        public int StartingDocumentCategoryId { get; set; }
        public string Currency { get; set; }
        public string StartingNumberExtension { get; set; }
        public PaymentTypeAPI PaymentType { get; set; }
        public int? StartingDocumentPaymentMethodId { get; set; }
        public string Note { get; set; }
        public string DeliveryWayName { get; set; }
    }
}
