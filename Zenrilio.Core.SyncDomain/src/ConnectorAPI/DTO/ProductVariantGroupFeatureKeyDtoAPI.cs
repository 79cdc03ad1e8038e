/*
 * Declares no members beyond the SubiektId and ZenrilioId it inherits.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class ProductVariantGroupFeatureKeyDtoAPI : GenericDtoAPI
    {
    }
}
