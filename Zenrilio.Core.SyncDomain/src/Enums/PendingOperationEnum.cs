/*
 * Six operations numbered 0 to 5 in declared order; GetOrders is the default.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum PendingOperationEnum
    {
        GetOrders,
        GetChangedWarehouses,
        GetChangedPicturesLimit,
        GetWebsiteInfo,
        GetChangedNewsletterEmails,
        GetDimensions,
    }
}
