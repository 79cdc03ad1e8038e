/*
 * Discount row returned by ISyncBaseLocalDB_V8; a null Percent carries no rate.
 */
using Zenrilio.ConnectorAPI.Enums;

namespace Zenrilio.ConnectorAPI.DTO
{
    public class DiscountDtoAPI : GenericDtoAPI
    {
        public string Name { get; set; }
        public DiscountTypeAPI DiscountType { get; set; }
        public decimal? Percent { get; set; }
    }
}
