/*
 * Customer data that ISyncBaseLocalDB_V7's customer methods return; _V2 and _V3 each derive from
 * the one before, so a newer instance fits anywhere the base type is expected.
 */
using Zenrilio.ConnectorAPI.Enums;

namespace Zenrilio.ConnectorAPI.DTO
{
    public class CustomerDtoAPI : GenericDtoAPI
    {
        public CustomerTypeAPI CustomerType { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Symbol { get; set; }
        public string NIP { get; set; }
        public string REGON { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public AddressDtoAPI Address { get; set; }
    }

    public class CustomerDtoAPI_V2 : CustomerDtoAPI
    {
        /// <summary>
        /// Null means no default discount is set for the customer.
        /// </summary>
        public int? ZenrilioDefaultDiscountId { get; set; }
    }

    public class CustomerDtoAPI_V3 : CustomerDtoAPI_V2
    {
        public int? ZenrilioPersonalPriceLevelId { get; set; }
    }
}
