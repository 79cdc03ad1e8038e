/*
 * AutoMapper converter that builds a new sync-domain order item from a connector API item rather
 * than filling the destination passed in. It copies the price, quantity, identity and unit fields
 * one to one, and fills PromotionValue only when the source is a V2 item.
 */
using AutoMapper;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.Core.SyncDomain.DTO;

namespace Zenrilio.SyncCore.Common.Converters
{
    public class OrderItemDtoConverter : ITypeConverter<OrderItemDtoAPI, OrderItemDto>
    {
        public OrderItemDto Convert(OrderItemDtoAPI source, OrderItemDto destination, ResolutionContext context)
        {
            // PromotionValue starts at 0, so a base item, which has no promotion field, maps to
            // zero.
            var orderItemDto = new OrderItemDto
                {
                    Amount = source.Amount,
                    GrossPrice = source.GrossPrice,
                    Id = source.Id,
                    Name = source.Name,
                    NetPrice = source.NetPrice,
                    ProductId = source.ProductId,
                    Symbol = source.Symbol,
                    UnitType = source.UnitType,
                    Vat = source.Vat,
                    PromotionValue = 0
                };
            // Only this check tells a V2 item apart from a base one.
            var sourceV2 = source as OrderItemDtoAPI_V2;
            if (sourceV2 != null)
            {
                orderItemDto.PromotionValue = sourceV2.PromotionValue;
            }
            return orderItemDto;
        }
    }
}
