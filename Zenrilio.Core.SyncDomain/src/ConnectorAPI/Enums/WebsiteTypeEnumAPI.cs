namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Same names and numbers as Zenrilio.Core.SyncDomain.Enums.WebsiteTypeEnum, so AutoMapper maps the two either way.
    /// </summary>
    public enum WebsiteTypeEnumAPI
    {
        Web,
        WebsiteWithOffer,
        Store,
        ExternalProductDatabase,
    }
}
