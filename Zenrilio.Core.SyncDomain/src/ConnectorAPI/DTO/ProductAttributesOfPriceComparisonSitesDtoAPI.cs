/*
 * Product identifiers and producer data for price comparison sites, returned by
 * ISyncBaseLocalDB_V9; each field declared here is a string.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class ProductAttributesOfPriceComparisonSitesDtoAPI : GenericDtoAPI
    {
        public string Producer { get; set; }
        public string ProducerCode { get; set; }
        public string EAN { get; set; }
        public string ISBN { get; set; }
        public string BLOZ12 { get; set; }
        public string BLOZ7 { get; set; }
    }
}
