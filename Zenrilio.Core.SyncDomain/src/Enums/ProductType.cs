/*
 * Values are powers of two, but no member is 0, the default.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum ProductType
    {
        Product = 1,
        Service = 2,
        Package = 4,
        Set = 8
    }
}
