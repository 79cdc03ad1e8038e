namespace Zenrilio.Core.SyncDomain.Enums
{
    /// <summary>
    /// WebSite is 0, so an unset site or licence type reads as WebSite.
    /// </summary>
    public enum WebsiteTypeEnum
    {
        WebSite,
        WebsiteWithOffer,
        Store
    }
}
