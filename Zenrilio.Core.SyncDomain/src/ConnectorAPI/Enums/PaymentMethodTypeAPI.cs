namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Numbers follow the flags of Zenrilio.Core.SyncDomain.Enums.PaymentMethodType (None, CardPayment);
    /// a transfer has no flag there, so it takes a number of its own.
    /// </summary>
    public enum PaymentMethodTypeAPI
    {
        Other = 0,
        Card = 1,
        Transfer = 4,
    }
}
