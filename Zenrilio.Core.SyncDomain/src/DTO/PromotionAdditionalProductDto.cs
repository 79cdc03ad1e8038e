/*
 * Adds a product to a promotion with an amount, a price and a flag for giving it free.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class PromotionAdditionalProductDto : GenericDto
    {
        public int PromotionZenrilioId { get; set; }

        public int ProductZenrilioId { get; set; }

        public decimal Amount { get; set; }

        public bool ForFree { get; set; }

        public decimal Price { get; set; }
    }
}
