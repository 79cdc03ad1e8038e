/*
 * Declares two enums with implicit values counted from 0: the licence states, where NotExists is
 * the default, and X403Subcode.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum LicenseStatus
    {
        NotExists,
        NotExistsLocal,
        NotActivated,
        ActiveDemo,
        Active,
        Expired
    }

    /// <summary>
    /// NoSubReason is 0, so an unset subcode reads as having no reason.
    /// </summary>
    public enum X403Subcode
    {
        NoSubReason,
        LicenseServerException,
        AuthorizationException,
        NotSupportedVersion,
        LicenseExpired,
        WebsiteDeleted,
        SynchronizationDateTooOld,
        NieprawidlowyEmaila,
    }
}
