/*
 * Links a feature to a feature key by their shop ids.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class FeatureKeyFeatureDtoAPI : GenericDtoAPI
    {
        public int ZenrilioFeatureId { get; set; }
        public int ZenrilioFeatureKeyId { get; set; }
    }
}
