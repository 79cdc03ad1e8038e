/*
 * NIP is 1 and VATIN 2; no member is 0, the default.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum CompanyIdentifierType
    {
        NIP = 1,
        VATIN = 2,
    }
}
