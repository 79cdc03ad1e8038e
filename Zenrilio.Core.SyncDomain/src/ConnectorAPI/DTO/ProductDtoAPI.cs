/*
 * Product record that ISyncBaseLocalDB.GetProductsToAddUpdate returns in pages. _V2 adds Height,
 * Width and Depth and _V3 a variant group id; since each derives from the previous one, a list
 * typed as ProductDtoAPI can carry newer items, and code reading the extra fields must test the
 * runtime type. References to group, VAT stake, producer and variant group are nullable shop ids.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    /// <summary>
    /// Property names and types equal those of Zenrilio.Core.SyncDomain.DTO.ProductDto: ProductDtoConverter copies
    /// them by name through reflection.
    /// </summary>
    public class ProductDtoAPI : GenericDtoAPI
    {
        /// <summary>
        /// A plain int rather than an enum type.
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
        /// Volume and Mass are nullable and carry their units as separate strings.
        /// </summary>
        public decimal? Volume { get; set; }
        public string VolumeUnit { get; set; }
        public decimal? Mass { get; set; }
        public string MassUnit { get; set; }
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
    }

    public class ProductDtoAPI_V2 : ProductDtoAPI
    {
        public decimal? Height { get; set; }
        public decimal? Width { get; set; }
        public decimal? Depth { get; set; }
    }

    public class ProductDtoAPI_V3 : ProductDtoAPI_V2
    {
        public int? ZenrilioProductVariantGroupId { get; set; }
    }
}
