/*
 * Links a product to a measurement unit with both ERP and shop ids of each, plus Precission,
 * AmountOfMainUnit, UnitSymbol and optional volume, mass and dimensions. Returned by
 * ISyncBaseLocalDB_V10.GetProductMeasurementUnitsToAddUpdate.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class ProductMeasurementUnitDtoAPI : GenericDtoAPI
    {
        public int SubiektMeasurementUnitId { get; set; }
        public int ZenrilioMeasurementUnitId { get; set; }
        public int SubiektProductId { get; set; }
        public int ZenrilioProductId { get; set; }
        public int Precission { get; set; }
        public decimal AmountOfMainUnit { get; set; }
        public string UnitSymbol { get; set; }
        public decimal? Volume { get; set; }
        public string VolumeUnit { get; set; }
        public decimal? Mass { get; set; }
        public string MassUnit { get; set; }
        public decimal? Height { get; set; }
        public decimal? Width { get; set; }
        public decimal? Depth { get; set; }
    }
}
