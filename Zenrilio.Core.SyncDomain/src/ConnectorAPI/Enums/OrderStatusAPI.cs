namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Same names and numbers as Zenrilio.Core.SyncDomain.Enums.OrderState, so AutoMapper maps the two either way.
    /// </summary>
    public enum OrderStatusAPI
    {
        Pending,
        Confirmed,
        InProgress,
        Shipped,
        ReadyForPickup,
        Completed,
        Canceled,
        Returned,
        CompletedWithNote,
    }
}
