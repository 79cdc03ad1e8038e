/*
 * Nine order states numbered 0 to 8 in declared order; Pending is the default.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum OrderState
    {
        Pending,
        Confirmed,
        InProgress,
        Shipped,
        ReadyForPickup,
        Completed,
        Canceled,
        Returned,
        CompletedWithNote
    }
}
