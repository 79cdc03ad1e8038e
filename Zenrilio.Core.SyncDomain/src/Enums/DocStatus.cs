/*
 * Document states numbered 0 to 3; Default is 0, Deleted 3.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum DocStatus
    {
        Default,
        IssuingOK,
        IssuingError,
        Deleted
    }
}
