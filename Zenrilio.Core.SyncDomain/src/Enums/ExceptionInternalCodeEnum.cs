/*
 * Byte-backed, so it takes one byte; None is 0, the default.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum ExceptionInternalCodeEnum : byte
    {
        None,
        DuplicatedNipAndActivationKey
    }
}
