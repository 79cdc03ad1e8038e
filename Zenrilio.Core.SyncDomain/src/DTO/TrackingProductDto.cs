/*
 * Records a product's nullable height, width and depth with a UTC timestamp.
 */
using System;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class TrackingProductDto
    {
        public int ZenrilioProductId { get; set; }
        public DateTime TimestampUTC { get; set; }
        public decimal? Height { get; set; }
        public decimal? Width { get; set; }
        public decimal? Depth { get; set; }
    }
}
