namespace Zenrilio.ConnectorAPI.DTO
{
    /// <summary>
    /// Carries no id of its own and travels nested in customer, company, invoice and shipping data.
    /// </summary>
    public class AddressDtoAPI
    {
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string LocalNumber { get; set; }
        public string PostCode { get; set; }
        public string City { get; set; }
        public string Post { get; set; }
        public string Community { get; set; }
        public string Township { get; set; }
        public string County { get; set; }
        public string Country { get; set; }
    }
}
