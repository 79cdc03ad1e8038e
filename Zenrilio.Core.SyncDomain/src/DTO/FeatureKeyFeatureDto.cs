namespace Zenrilio.Core.SyncDomain.DTO
{
    public class FeatureKeyFeatureDto : GenericDto
    {
        /// <summary>
        /// Links a feature to a feature key by their Zenrilio ids.
        /// </summary>
        public int ZenrilioFeatureId { get; set; }
        public int ZenrilioFeatureKeyId { get; set; }
    }
}
