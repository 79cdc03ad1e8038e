/*
 * Carries the name of a single feature as a sync record.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class FeatureDto : GenericDto
    {
        public string Name { get; set; }
    }
}
