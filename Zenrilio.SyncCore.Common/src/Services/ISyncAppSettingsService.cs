namespace Zenrilio.SyncCore.Common.Services
{
    /// <summary>
    /// Settings read by the synchronization service.
    /// </summary>
    public interface ISyncAppSettingsService
    {
        /// <summary>
        /// Pobranie informacji dotyczących włączenia rozszerzonego logowania
        /// </summary>
        bool ExtendedLogging { get; }
    }
}
