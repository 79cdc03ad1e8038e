/*
 * The single member SyncNeedsUpdate has the value 0, the default.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum ApiError
    {
        SyncNeedsUpdate
    }
}
