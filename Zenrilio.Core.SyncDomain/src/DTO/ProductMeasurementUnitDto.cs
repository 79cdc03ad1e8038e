namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// A product's extra unit, carrying ids on both sides plus conversion and dimensions.
    /// </summary>
    public class ProductMeasurementUnitDto : GenericDto
    {
        /// <summary>
        /// Id jednostki miary w Subiekcie
        /// </summary>
        public int SubiektMeasurementUnitId { get; set; }
        /// <summary>
        /// Id jednostki miary w Feniksie
        /// </summary>
        public int ZenrilioMeasurementUnitId { get; set; }
        /// <summary>
        /// Id przypisanego towaru z Subiekta
        /// </summary>
        public int SubiektProductId { get; set; }
        /// <summary>
        /// Id przypisanego towaru z Feniksa
        /// </summary>
        public int ZenrilioProductId { get; set; }

        /// <summary>
        /// Ile miejsc po przecinku ma być wyświetlane dla jednostki.
        /// </summary>
        public int Precission { get; set; }

        /// <summary>
        /// How many base units make one of this unit.
        /// </summary>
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
