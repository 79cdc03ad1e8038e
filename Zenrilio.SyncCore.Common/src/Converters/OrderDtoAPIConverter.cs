/*
 * Builds the connector's API order from a domain OrderDto for AutoMapper. Scalar fields are copied
 * directly. Document info, invoice data, items, shipping data and the order state go through the
 * static Mapper, so the item list is converted by whatever map is registered for OrderItemDto,
 * such as OrderItemDtoAPIConverter. The result is always an OrderDtoAPI_V3, returned under the
 * base OrderDtoAPI type.
 */
using AutoMapper;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.Core.SyncDomain.Enums;

namespace Zenrilio.SyncCore.Common.Converters
{
    public class OrderDtoAPIConverter : ITypeConverter<OrderDto, OrderDtoAPI>
    {
        /// <summary>
        /// The destination argument is ignored and each call returns a new object, so a caller
        /// mapping onto an existing instance gets a different instance back rather than an updated
        /// one.
        /// </summary>
        public OrderDtoAPI Convert(OrderDto source, OrderDtoAPI destination, ResolutionContext context)
        {
            // A null source makes the initializer below throw a NullReferenceException.
            // CustomerId.Value throws InvalidOperationException when the order has no customer.
            // The nested Mapper.Map calls need their AutoMapper maps registered.
            return new OrderDtoAPI_V3
            {
                CreateDate = source.CreateDate,
                DeliveryPrice = source.DeliveryPrice,
                DocumentInfo = Mapper.Map<OrderDocumentInfoDto, OrderDocumentInfoDtoAPI>(source.DocumentInfo),
                ZenrilioId = source.ZenrilioId,
                InvoiceData = Mapper.Map<OrderInvoiceDataDto, OrderInvoiceDataDtoAPI>(source.InvoiceData),
                Items = Mapper.Map<System.Collections.Generic.ICollection<OrderItemDtoAPI>>(source.Items),
                PaymentDate = source.PaymentDate,
                ProductsGrossPrice = source.ProductsGrossPrice,
                ProductsNetPrice = source.ProductsNetPrice,
                ShippingData = Mapper.Map<OrderShippingDataDto, OrderShippingDataDtoAPI>(source.ShippingData),
                ShippingDate = source.ShippingDate,
                StoreOrderId = source.StoreOrderId,
                SubiektId = source.SubiektId,
                TotalPrice = source.TotalPrice,
                UserId = source.UserId,
                OrderStatus = Mapper.Map<OrderState, Zenrilio.ConnectorAPI.Enums.OrderStatusAPI>(source.OrderState),
                CustomerId = source.CustomerId.Value,
                IsUserRegistered = source.IsUserRegistered
            };
        }
    }
}
