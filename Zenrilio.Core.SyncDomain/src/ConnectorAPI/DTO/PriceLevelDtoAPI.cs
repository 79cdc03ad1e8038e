/*
 * Price level row; the _V2 subclass adds Status, so readers need a type test to see it.
 */
using Zenrilio.ConnectorAPI.Enums;

namespace Zenrilio.ConnectorAPI.DTO
{
    public class PriceLevelDtoAPI : GenericDtoAPI
    {
        public string Name { get; set; }
    }

    public class PriceLevelDtoAPI_V2 : PriceLevelDtoAPI
    {
        public PriceLevelStatusAPI Status { get; set; }
    }
}
