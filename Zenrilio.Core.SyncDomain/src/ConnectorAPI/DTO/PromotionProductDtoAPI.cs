/*
 * Links a promotion to a product by their shop ids.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class PromotionProductDtoAPI : GenericDtoAPI
    {
        public int PromotionZenrilioId { get; set; }
        public int ProductZenrilioId { get; set; }
    }
}
