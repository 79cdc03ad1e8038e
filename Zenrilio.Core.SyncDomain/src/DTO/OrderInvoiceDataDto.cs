namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// Dane do faktury zamówienia; null, gdy klient nie chce faktury.
    /// </summary>
    public class OrderInvoiceDataDto
    {
        public InvoiceUserTypeEnum InvoiceUserType { get; set; }
        public string CompanyName { get; set; }
        public string Name { get; set; }
        public string LastName { get; set; }
        public string Nip { get; set; }
        public string PhoneNumber { get; set; }
        public AddressDto Address { get; set; }
    }
}
