/*
 * Stock amount of a product in a warehouse, both given by shop ids.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class ProductAmountDtoAPI : GenericDtoAPI
    {
        public int ZenrilioProductId { get; set; }
        public int ZenrilioWarehouseId { get; set; }
        public decimal Amount { get; set; }
    }
}
