namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// DTO dla jednostki miary.
    /// </summary>
    public class MeasurementUnitDto : GenericDto
    {
        public string Symbol { get; set; }

        public string Name { get; set; }
        /// <summary>
        /// Ilość miejsc po przecinku, z jaką będzie wyświetlana ilość na towarze. Dotyczy tylko ilości produktu w jednostce podstawowej.
        /// </summary>
        public int Precission { get; set; }
    }
}
