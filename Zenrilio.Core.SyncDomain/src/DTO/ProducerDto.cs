/*
 * Holds a producer's names, symbol, identifiers and contact data. The NIP and REGON setters pass
 * each value through ClearNumberFormatting from GenericDto.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class ProducerDto : GenericDto
    {
        /// <summary>
        /// Both backing fields start empty, so NIP and REGON read as empty strings until assigned.
        /// </summary>
        private string _NIP = string.Empty;
        private string _REGON = string.Empty;

        public string Name { get; set; }
        public string FullName { get; set; }
        public string Symbol { get; set; }
        public string NIP { get { return _NIP; } set { _NIP = ClearNumberFormatting(value); } }
        public string REGON { get { return _REGON; } set { _REGON = ClearNumberFormatting(value); } }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string WWW { get; set; }
    }
}
