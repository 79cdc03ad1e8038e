/*
 * Represents a store order with its dates, net, gross, delivery and total amounts and its state,
 * plus nested items, shipping, invoice and document settings. StoreOrderId is a plain int, while
 * UserId and CustomerId are nullable, so an order can lack either of them. IsUserRegistered is
 * kept as a separate flag.
 */
using System;
using System.Collections.Generic;
using Zenrilio.Core.SyncDomain.Enums;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class OrderDto : GenericDto
    {
        public int StoreOrderId { get; set; }

        public int? UserId { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime? PaymentDate { get; set; }

        public DateTime? ShippingDate { get; set; }

        public decimal ProductsNetPrice { get; set; }

        public decimal ProductsGrossPrice { get; set; }

        public decimal DeliveryPrice { get; set; }

        public decimal TotalPrice { get; set; }

        public OrderState OrderState { get; set; }

        public ICollection<OrderItemDto> Items { get; set; }

        public OrderShippingDataDto ShippingData { get; set; }

        public OrderInvoiceDataDto InvoiceData { get; set; }

        public OrderDocumentInfoDto DocumentInfo { get; set; }

        public int? CustomerId { get; set; }

        public bool IsUserRegistered { get; set; }
    }
}
