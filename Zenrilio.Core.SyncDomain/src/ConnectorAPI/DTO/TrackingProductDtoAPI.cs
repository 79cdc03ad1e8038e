using System;

namespace Zenrilio.ConnectorAPI.DTO
{
    /// <summary>
    /// Dimensions of a product and when they changed.
    /// </summary>
    public class TrackingProductDtoAPI
    {
        public int ZenrilioProductId { get; set; }
        public DateTime TimestampUTC { get; set; }
        public decimal? Height { get; set; }
        public decimal? Width { get; set; }
        public decimal? Depth { get; set; }
    }
}
