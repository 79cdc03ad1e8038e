namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// Wersja schematu bazy (CurrentDatabaseInformation.VersionNumber).
    /// </summary>
    public class VersionNumber
    {
    }
}
