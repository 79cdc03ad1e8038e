/*
 * Net and gross price of a product at one price level and currency; ExchangeRate and ExchangeDate
 * may each be null.
 */
using System;

namespace Zenrilio.ConnectorAPI.DTO
{
    public class ProductPriceDtoAPI : GenericDtoAPI
    {
        public int ZenrilioProductId { get; set; }
        public int ZenrilioPriceLevelId { get; set; }
        public int ZenrilioCurrencyId { get; set; }
        public decimal NetPrice { get; set; }
        public decimal GrossPrice { get; set; }
        public decimal? ExchangeRate { get; set; }
        public DateTime? ExchangeDate { get; set; }
    }
}
