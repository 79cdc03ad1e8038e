/*
 * Turns a domain order item into an API order item, always as an OrderItemDtoAPI_V3 under the base
 * type, with no nested mapping.
 */
using AutoMapper;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.ConnectorAPI.DTO;

namespace Zenrilio.SyncCore.Common.Converters
{
    public class OrderItemDtoAPIConverter : ITypeConverter<OrderItemDto, OrderItemDtoAPI>
    {
        /// <summary>
        /// The destination argument is ignored. Prices, VAT, amount and discount fields are copied
        /// as they are and nothing is recomputed, so a GrossPrice that disagrees with NetPrice and
        /// Vat passes through unchanged.
        /// </summary>
        public OrderItemDtoAPI Convert(OrderItemDto source, OrderItemDtoAPI destination, ResolutionContext context)
        {
            return new OrderItemDtoAPI_V3
            {
                Id = source.Id,
                ProductId = source.ProductId,
                Name = source.Name,
                Symbol = source.Symbol,
                Amount = source.Amount,
                NetPrice = source.NetPrice,
                GrossPrice = source.GrossPrice,
                Vat = source.Vat,
                UnitType = source.UnitType,
                PromotionValue = source.PromotionValue,
                NetPriceBeforeDiscount = source.NetPriceBeforeDiscount,
                GrossPriceBeforeDiscount = source.GrossPriceBeforeDiscount,
                GrossValueAfterDiscount = source.GrossValueAfterDiscount,
                DiscountType = source.DiscountType,
                DiscountValue = source.DiscountValue,
            };
        }
    }
}
