/*
 * Gives the stock amount of one product in one warehouse.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class ProductAmountDto : GenericDto
    {
        public int ZenrilioProductId { get; set; }

        public int ZenrilioWarehouseId { get; set; }

        public decimal Amount { get; set; }
    }
}
