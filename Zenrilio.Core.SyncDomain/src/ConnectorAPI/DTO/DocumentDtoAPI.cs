/*
 * Document state rows returned by ISyncBaseLocalDB.GetDocumentsToAddUpdate and confirmed with
 * MarkDocumentsUpdated; ISyncBaseLocalDB.MarkDocuments takes the same starting document id,
 * status, kind and description as parameters. Each version derives from the previous one, so a
 * list typed as the base can hold _V2 or _V3 items.
 */
using System;
using System.Collections.Generic;
using Zenrilio.ConnectorAPI.Enums;

namespace Zenrilio.ConnectorAPI.DTO
{
    /// <summary>
    /// State of the ERP document made for a shop order (ZenrilioId is the order id).
    /// </summary>
    public class DocumentDtoAPI : GenericDtoAPI
    {
        public string Description { get; set; }
        public int? StartingDocId { get; set; }
        public StartingDocumentTypeAPI StartingDocKind { get; set; }
        public string StartingDocNumber { get; set; }
        public DocStatusAPI StartingDocStatus { get; set; }
        public DocumentPaymentStatusAPI StartingDocPaymentStatus { get; set; }
        public string StartingDocPaymentRealisationDocumentNumber { get; set; }
        public DateTime? PaymentDate { get; set; }
    }

    public class DocumentDtoAPI_V2 : DocumentDtoAPI
    {
        public IList<int> WarehousesIds { get; set; }
    }

    public class DocumentDtoAPI_V3 : DocumentDtoAPI_V2
    {
        /// <summary>
        /// Nullable, unlike OrderDtoAPI_V3.OrderStatus.
        /// </summary>
        public OrderStatusAPI? OrderStatus { get; set; }
    }
}
