/*
 * Producer record returned by ISyncBaseLocalDB.GetProducersToAddUpdate;
 * ProductDtoAPI.ZenrilioProducerId refers to one and is nullable for products without it.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class ProducerDtoAPI : GenericDtoAPI
    {
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Symbol { get; set; }
        public string NIP { get; set; }
        public string REGON { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string WWW { get; set; }
    }
}
