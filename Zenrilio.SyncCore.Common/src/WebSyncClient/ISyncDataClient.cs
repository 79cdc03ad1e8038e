using Zenrilio.Core.SyncDomain.DTO;
using System;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{
    /// <summary>
    /// Low level calls framing a synchronization run. A null lastSyncDate requests settings without
    /// a previous sync date.
    /// </summary>
    public interface ISyncDataClient
    {
        /// <summary>
        /// Metoda wywoływana na początku synchronizacji - używana do inicjalizacji procesu i pobrania ustawień
        /// </summary>
        StartSyncDto StartSync();

        SyncImportDataDto GetSyncSettings(DateTime? lastSyncDate);

        void SaveLastSyncDate(DateTime lastSyncDate);

        string GetAgreementUrl();
    }
}
