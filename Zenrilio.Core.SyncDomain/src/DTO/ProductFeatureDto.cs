/*
 * Links a product to a feature, optionally through a nullable feature key id.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class ProductFeatureDto : GenericDto
    {
        public int ZenrilioProductId { get; set; }
        public int ZenrilioFeatureId { get; set; }
        public int? ZenrilioFeatureKeyId { get; set; }
    }
}
