/*
 * Links a promotion to a price level by their shop ids.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class PromotionPriceLevelDtoAPI : GenericDtoAPI
    {
        public int PromotionZenrilioId { get; set; }
        public int PriceLevelZenrilioId { get; set; }
    }
}
