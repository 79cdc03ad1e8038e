namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Same names and numbers as Zenrilio.Core.SyncDomain.Enums.LicenseStatus, so AutoMapper maps the two either way.
    /// </summary>
    public enum LicenseStatusAPI
    {
        NotExists,
        NotExistsLocal,
        NotActivated,
        ActiveDemo,
        Active,
        Expired,
    }
}
