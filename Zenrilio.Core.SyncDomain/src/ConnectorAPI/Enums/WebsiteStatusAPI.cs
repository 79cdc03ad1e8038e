namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Same names and numbers as Zenrilio.Core.SyncDomain.Enums.WebsiteStatus, so AutoMapper maps the two either way.
    /// </summary>
    public enum WebsiteStatusAPI
    {
        NotExists,
        InWizard,
        Online,
        Offline,
        Deleted,
        FirstConfiguration,
        Paused,
        InitialPause,
        Suspended,
    }
}
