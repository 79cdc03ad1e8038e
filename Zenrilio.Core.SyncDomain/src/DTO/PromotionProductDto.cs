/*
 * Links a product to a promotion by their ids.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class PromotionProductDto : GenericDto
    {
        public int PromotionZenrilioId { get; set; }

        public int ProductZenrilioId { get; set; }
    }
}
