namespace Zenrilio.Core.SyncDomain.DTO
{
    public class CurrencyDto : GenericDto
    {
        public string Symbol { get; set; }

        /// <summary>
        /// Nazwa waluty
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Number of units for the currency.
        /// </summary>
        public int Units { get; set; }

        /// <summary>
        /// Informacja czy waluta jest aktywna w fenixie. Czy np jako przelicznik dla tej waluty można dodać produkt do systemu.
        /// </summary>
        public bool IsActive { get; set; }
    }
}
