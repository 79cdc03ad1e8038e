/*
 * Links a promotion to a price level by their ids.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class PromotionPriceLevelDto : GenericDto
    {
        public int PromotionZenrilioId { get; set; }

        public int PriceLevelZenrilioId { get; set; }
    }
}
