namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// DTO dla grupy wariantów.
    /// </summary>
    public class ProductVariantGroupDto : GenericDto
    {
        /// <summary>
        /// Opis produktu.
        /// </summary>
        public string Description { get; set; }

        public string Name { get; set; }
    }
}
