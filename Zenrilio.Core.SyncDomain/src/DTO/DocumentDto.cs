/*
 * Describes a document linked to a starting document by id, kind, number, status and payment
 * status, with a payment date, warehouse ids and an optional order state.
 */
using System;
using System.Collections.Generic;
using Zenrilio.Core.SyncDomain.Enums;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class DocumentDto : GenericDto
    {
        public string Description { get; set; }
        public int? StartingDocId { get; set; }
        /// <summary>
        /// These non-nullable enums read as their zero value when never set, unlike the nullable
        /// StartingDocId.
        /// </summary>
        public StartingDocumentType StartingDocKind { get; set; }
        public string StartingDocNumber { get; set; }
        public DocStatus StartingDocStatus { get; set; }
        public DocumentPaymentStatus StartingDocPaymentStatus { get; set; }
        public string StartingDocPaymentRealisationDocumentNumber { get; set; }
        public DateTime? PaymentDate { get; set; }
        public IList<int> WarehousesIds { get; set; }

        public OrderState? OrderState { get; set; }
    }
}
