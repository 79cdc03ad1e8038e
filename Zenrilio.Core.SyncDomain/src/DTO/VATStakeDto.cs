/*
 * A VAT rate: name, symbol and decimal value, plus GenericDto identifiers.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class VATStakeDto : GenericDto
    {
        public string Name { get; set; }
        public string Symbol { get; set; }
        public decimal Value { get; set; }
    }
}
