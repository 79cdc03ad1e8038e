/*
 * Product variant group row returned by ISyncBaseLocalDB_V6.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class ProductVariantGroupDtoAPI : GenericDtoAPI
    {
        public string Name { get; set; }
    }
}
