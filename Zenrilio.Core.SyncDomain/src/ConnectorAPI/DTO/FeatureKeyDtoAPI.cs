/*
 * Feature key row returned by ISyncBaseLocalDB_V6.GetFeatureKeysToAddUpdate.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class FeatureKeyDtoAPI : GenericDtoAPI
    {
        public string Name { get; set; }
    }
}
