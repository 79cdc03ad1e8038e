/*
 * Assigns a feature to a product by shop ids; _V2 adds an optional feature key id.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class ProductFeatureDtoAPI : GenericDtoAPI
    {
        public int ZenrilioProductId { get; set; }
        public int ZenrilioFeatureId { get; set; }
    }

    public class ProductFeatureDtoAPI_V2 : ProductFeatureDtoAPI
    {
        public int? ZenrilioFeatureKeyId { get; set; }
    }
}
