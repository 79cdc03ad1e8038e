/*
 * Warehouse row returned by ISyncBaseLocalDB.GetWarehousesToAddUpdate, with an IsMain flag.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class WarehouseDtoAPI : GenericDtoAPI
    {
        public string Name { get; set; }
        public string Symbol { get; set; }
        public string Description { get; set; }
        public bool IsMain { get; set; }
    }
}
