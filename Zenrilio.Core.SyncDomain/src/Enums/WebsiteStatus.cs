/*
 * Nine website states numbered 0 to 8; NotExists is 0, the default.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum WebsiteStatus
    {
        NotExists,
        InWizard,
        Online,
        Offline,
        Deleted,
        FirstConfiguration,
        Paused,
        InitialPause,
        Suspended
    }
}
