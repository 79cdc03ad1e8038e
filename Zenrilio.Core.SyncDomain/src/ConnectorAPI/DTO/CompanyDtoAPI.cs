namespace Zenrilio.ConnectorAPI.DTO
{
    /// <summary>
    /// Address is nested and may be null. Bank and key fields are plain strings, and no format is
    /// checked here.
    /// </summary>
    public class CompanyDtoAPI : GenericDtoAPI
    {
        public string Name { get; set; }
        public string FullName { get; set; }
        public string NIP { get; set; }
        public string REGON { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string WWW { get; set; }
        public string Symbol { get; set; }
        public string BankName { get; set; }
        public string BankAccountName { get; set; }
        public string BankAccountNumber { get; set; }
        public string MachineKey { get; set; }
        public string APIKey { get; set; }
        public AddressDtoAPI Address { get; set; }
    }
}
