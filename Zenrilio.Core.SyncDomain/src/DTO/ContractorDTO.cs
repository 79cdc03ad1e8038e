/*
 * Carries a contractor's names, identifiers, contact details and address, passing the NIP and
 * REGON values through ClearNumberFormatting whenever they are set.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class ContractorDto : GenericDto
    {        
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Symbol { get; set; }
        /// <summary>
        /// Reads return the stored result of ClearNumberFormatting, which may differ from the value
        /// that was assigned.
        /// </summary>
        public string NIP { get { return _NIP; } set { _NIP = ClearNumberFormatting(value); } }
        public string REGON { get { return _REGON; } set { _REGON = ClearNumberFormatting(value); } }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string WWW { get; set; }
        public AddressDto Address { get; set; }        

        /// <summary>
        /// NIP and REGON start as empty strings, so reading them before they are set does not
        /// return null.
        /// </summary>
        private string _NIP = string.Empty;
        private string _REGON = string.Empty;
    }
}
