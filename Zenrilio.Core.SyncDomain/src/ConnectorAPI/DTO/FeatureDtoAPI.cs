/*
 * Feature row returned by ISyncBaseLocalDB.GetFeaturesToAddUpdate.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class FeatureDtoAPI : GenericDtoAPI
    {
        public string Name { get; set; }
    }
}
