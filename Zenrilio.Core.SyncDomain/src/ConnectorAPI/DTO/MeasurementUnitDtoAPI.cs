/*
 * Measurement unit row for ISyncBaseLocalDB_V10, with name, symbol and Precission.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class MeasurementUnitDtoAPI : GenericDtoAPI
    {
        public string Symbol { get; set; }
        public string Name { get; set; }
        public int Precission { get; set; }
    }
}
