namespace Zenrilio.Core.SyncDomain.Enums
{
    /// <summary>
    /// Web is 0, so an unset site or licence type reads as Web.
    /// </summary>
    public enum WebsiteTypeEnum
    {
        Web,
        WebsiteWithOffer,
        Store,
        ExternalProductDatabase
    }
}
