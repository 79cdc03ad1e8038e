/*
 * Carries the name of a single group as a sync record.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class GroupDto : GenericDto
    {
        public string Name { get; set; }
    }
}
