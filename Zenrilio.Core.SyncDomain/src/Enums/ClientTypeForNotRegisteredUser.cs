/*
 * Regular is 0, so SyncSettingsDto defaults to it when unset.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum ClientTypeForNotRegisteredUser
    {
        Regular,
        OneTime,
    }
}
