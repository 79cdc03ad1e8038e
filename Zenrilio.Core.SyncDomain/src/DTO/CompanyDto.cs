/*
 * Holds a company's identity, contact, address and bank data for sync. The four identifier
 * properties NIP, VATIN, BankAccountNumber and REGON pass every assigned value through
 * ClearNumberFormatting from GenericDto, so what is read back is that method's result rather than
 * the raw input.
 */
using Zenrilio.Core.SyncDomain.Enums;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class CompanyDto : GenericDto
    {
        /// <summary>
        /// These backing fields start as empty strings, so the four number properties read as empty
        /// until a value is set.
        /// </summary>
        private string _NIP = string.Empty;
        private string _VATIN = string.Empty;
        private string _bankAccountNumber = string.Empty;
        private string _REGON = string.Empty;

        public string Name { get; set; }
        public string FullName { get; set; }
        public string NIP { get { return _NIP; } set { _NIP = ClearNumberFormatting(value); } }
        public string VATIN { get { return _VATIN; } set { _VATIN = ClearNumberFormatting(value); } }
        public CompanyIdentifierType CompanyIdentifierType { get; set; }
        public string Email { get; set; }
        public AddressDto Address { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string BankAccountNumber { get { return _bankAccountNumber; } set { _bankAccountNumber = ClearNumberFormatting(value); } }
        public string REGON { get { return _REGON; } set { _REGON = ClearNumberFormatting(value); } }
        public string KRSNumber { get; set; }
        public string MachineKey { get; set; }
        public string ActivationKey { get; set; }
        public string WWW { get; set; }
        public string Symbol { get; set; }
        public string BankName { get; set; }
        public string BankAccountName { get; set; }
    }
}
