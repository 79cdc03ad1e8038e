/*
 * Flattens a customer into strings, a nested AddressDto and a CustomerTypeAPI value from the
 * connector API. The two nullable ids may be left null; GenericDto adds the SubiektId and
 * ZenrilioId pair.
 */
using Zenrilio.ConnectorAPI.Enums;

namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// Klient programu sprzedażowego wysyłany do sklepu.
    /// </summary>
    public class CustomerDto : GenericDto
    {
        public CustomerTypeAPI CustomerType { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Symbol { get; set; }
        public string NIP { get; set; }
        public string REGON { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public AddressDto Address { get; set; }
        public int? ZenrilioDefaultDiscountId { get; set; }
        public int? ZenrilioPersonalPriceLevelId { get; set; }
    }
}
