namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Same numbers as Zenrilio.Core.SyncDomain.Enums.DocumentPaymentStatus (NotPaid, Paid).
    /// </summary>
    public enum DocumentPaymentStatusAPI
    {
        FALSE = 0,
        TRUE = 1,
    }
}
