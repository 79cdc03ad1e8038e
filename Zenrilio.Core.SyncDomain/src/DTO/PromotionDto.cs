/*
 * Symbol, name and description, nullable From, To and PercentDiscount values, and all-products and
 * all-price-levels flags; nothing is validated here.
 */
using System;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class PromotionDto : GenericDto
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
