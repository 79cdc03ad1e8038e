/*
 * Price level states numbered 0 to 3; Active is 3, after Closed.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum PriceLevelStatus
    {
        Defined,
        Approved,
        Closed,
        Active
    }
}
