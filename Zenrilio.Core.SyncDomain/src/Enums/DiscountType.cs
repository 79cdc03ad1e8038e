/*
 * Four discount kinds numbered 0 to 3; PercentOnThePrice is the default.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum DiscountType
    {
        PercentOnThePrice,
        AmountOnThePrice,
        PercentOnTheValue,
        AmountOnTheValue,
    }
}
