namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Same names and numbers as Zenrilio.Core.SyncDomain.Enums.PaymentType, so AutoMapper maps the two either way.
    /// </summary>
    public enum PaymentTypeAPI
    {
        Cash,
        Credit,
        CreditUsed,
        Transfer,
        Card,
        CardUsed,
        Other,
    }
}
