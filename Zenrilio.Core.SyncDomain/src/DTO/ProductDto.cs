/*
 * Carries a product's descriptive data, classification codes, physical measures, active flag,
 * links to other records by id and eight free-text custom fields.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// Product data; the Zenrilio ids are nullable so a product may have no group, VAT rate, producer
    /// or variant group.
    /// </summary>
    public class ProductDto : GenericDto
    {
        /// <summary>
        /// ProductType is a plain int, not an enum, so its meaning is not checked here.
        /// </summary>
        public int ProductType { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
        public string PKWiU { get; set; }
        public string Barcode { get; set; }
        public string WWW { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// Volume and Mass each pair a nullable number with a separate unit string; null means no
        /// value was given.
        /// </summary>
        public decimal? Volume { get; set; }
        public string VolumeUnit { get; set; }
        public decimal? Mass { get; set; }
        public string MassUnit { get; set; }
        /// <summary>
        /// Height, Width and Depth are nullable and have no unit field of their own in this class.
        /// </summary>
        public decimal? Height { get; set; }
        public decimal? Width { get; set; }
        public decimal? Depth { get; set; }
        public string Characteristics { get; set; }
        public bool IsActive { get; set; }
        public int? ZenrilioGroupId { get; set; }
        public int? ZenrilioVATStakeId { get; set; }
        public int? ZenrilioProducerId { get; set; }
        public string CustomField1 { get; set; }
        public string CustomField2 { get; set; }
        public string CustomField3 { get; set; }
        public string CustomField4 { get; set; }
        public string CustomField5 { get; set; }
        public string CustomField6 { get; set; }
        public string CustomField7 { get; set; }
        public string CustomField8 { get; set; }
        public int? ZenrilioProductVariantGroupId { get; set; }
    }
}
