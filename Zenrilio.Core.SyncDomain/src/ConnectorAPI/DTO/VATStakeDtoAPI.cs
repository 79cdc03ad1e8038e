/*
 * VAT rate row with name, symbol and decimal Value.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class VATStakeDtoAPI : GenericDtoAPI
    {
        public string Name { get; set; }
        public string Symbol { get; set; }
        public decimal Value { get; set; }
    }
}
