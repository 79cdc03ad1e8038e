/*
 * A warehouse with name, symbol, description and IsMain flag, plus GenericDto identifiers.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class WarehouseDto : GenericDto
    {
        public string Name { get; set; }
        public string Symbol { get; set; }
        public string Description { get; set; }
        public bool IsMain { get; set; }
    }
}
