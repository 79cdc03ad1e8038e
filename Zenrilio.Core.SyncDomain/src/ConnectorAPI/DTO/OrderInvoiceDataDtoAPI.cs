/*
 * Invoice data of an order, reached through OrderDtoAPI.InvoiceData; InvoiceUserType is Company or
 * NaturalPerson. OrderInvoiceDataDtoAPI_V2 declares no members of its own.
 */
using Zenrilio.ConnectorAPI.Enums;

namespace Zenrilio.ConnectorAPI.DTO
{
    public class OrderInvoiceDataDtoAPI
    {
        public InvoiceUserTypeEnum InvoiceUserType { get; set; }
        public string CompanyName { get; set; }
        public string Name { get; set; }
        public string LastName { get; set; }
        public string Nip { get; set; }
        public string PhoneNumber { get; set; }
        public AddressDtoAPI Address { get; set; }
    }

    public class OrderInvoiceDataDtoAPI_V2 : OrderInvoiceDataDtoAPI
    {
    }
}
