/*
 * Shop order handed to ISyncBaseLocalConnector.ProcessOrders, bundling price totals, items,
 * shipping and invoice data and document settings. OrderDtoAPI_V3 derives from it, so code that
 * receives the base-typed list reaches OrderStatus, CustomerId and IsUserRegistered only after a
 * type test.
 */
using System;
using System.Collections.Generic;
using Zenrilio.ConnectorAPI.Enums;

namespace Zenrilio.ConnectorAPI.DTO
{
    public class OrderDtoAPI : GenericDtoAPI
    {
        public int StoreOrderId { get; set; }
        /// <summary>
        /// Nullable, so an order can arrive without a user id.
        /// </summary>
        public int? UserId { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? PaymentDate { get; set; }
        public DateTime? ShippingDate { get; set; }
        public decimal ProductsNetPrice { get; set; }
        public decimal ProductsGrossPrice { get; set; }
        public decimal DeliveryPrice { get; set; }
        public decimal TotalPrice { get; set; }
        public ICollection<OrderItemDtoAPI> Items { get; set; }
        public OrderShippingDataDtoAPI ShippingData { get; set; }
        public OrderInvoiceDataDtoAPI InvoiceData { get; set; }
        public OrderDocumentInfoDtoAPI DocumentInfo { get; set; }
    }

    public class OrderDtoAPI_V3 : OrderDtoAPI
    {
        public OrderStatusAPI OrderStatus { get; set; }
        public int CustomerId { get; set; }
        public bool IsUserRegistered { get; set; }
    }
}
