using System;

namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// DTO dla cen produktu.
    /// </summary>
    public class ProductPriceDto : GenericDto
    {
        /// <summary>
        /// Price of one product at one price level in one currency.
        /// </summary>
        public int ZenrilioProductId { get; set; }

        /// <summary>
        /// Poziom cenowy w Feniksie.
        /// </summary>
        public int ZenrilioPriceLevelId { get; set; }

        /// <summary>
        /// waluta w Feniksie.
        /// </summary>
        public int ZenrilioCurrencyId { get; set; }
        /// <summary>
        /// Cena netto.
        /// </summary>
        public decimal NetPrice { get; set; }
        /// <summary>
        /// Cena brutto.
        /// </summary>
        public decimal GrossPrice { get; set; }

        /// <summary>
        /// Rate and date are nullable and may be left unset.
        /// </summary>
        public decimal? ExchangeRate { get; set; }

        public DateTime? ExchangeDate { get; set; }
    }
}
