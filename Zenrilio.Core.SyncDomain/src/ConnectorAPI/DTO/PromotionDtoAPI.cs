/*
 * Promotion row returned by ISyncBaseLocalDB_V7, with nullable From, To and PercentDiscount; its
 * product and price level links come as separate DTOs.
 */
using System;

namespace Zenrilio.ConnectorAPI.DTO
{
    public class PromotionDtoAPI : GenericDtoAPI
    {
        public string Symbol { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
        public bool ForAllProducts { get; set; }
        public bool ForAllPriceLevels { get; set; }
        public decimal? PercentDiscount { get; set; }
    }
}
