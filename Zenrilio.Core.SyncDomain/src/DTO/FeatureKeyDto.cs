/*
 * Carries the name of a single feature key as a sync record.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class FeatureKeyDto : GenericDto
    {
        public string Name { get; set; }
    }
}
