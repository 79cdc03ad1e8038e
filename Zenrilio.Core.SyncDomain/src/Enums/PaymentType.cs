namespace Zenrilio.Core.SyncDomain.Enums
{
    /// <summary>
    /// Forma płatności dokumentu zamówienia; nazwy jak w PaymentTypeAPI.
    /// </summary>
    public enum PaymentType
    {
        Cash,
        Credit,
        CreditUsed,
        Transfer,
        Card,
        CardUsed,
        Other
    }
}
