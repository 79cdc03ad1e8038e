/*
 * Declares sync settings operations: start a sync, fetch settings since an optional date, save
 * that date, get an agreement URL.
 */
using System;
using Zenrilio.Core.SyncDomain.DTO;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{
    public interface ISyncSettingsClient
    {
        StartSyncDto StartSync();
        SyncSettingsDto GetSyncSettings(DateTime? lastSyncDate);
        void SaveLastSyncDate(DateTime lastSyncDate);
        string GetAgreementUrl();
    }
}
