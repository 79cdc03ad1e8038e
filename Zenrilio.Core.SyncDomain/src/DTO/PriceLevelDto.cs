/*
 * Names a price level and records its status as a PriceLevelStatus value.
 */
using Zenrilio.Core.SyncDomain.Enums;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class PriceLevelDto : GenericDto
    {
        public string Name { get; set; }

        public PriceLevelStatus Status { get; set; }
    }
}
