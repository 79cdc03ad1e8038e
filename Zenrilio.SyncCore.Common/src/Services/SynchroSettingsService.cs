/*
 * Fetches the client's synchronization settings from the web client for the given last sync date
 * and client version, and substitutes a default settings object when the server returns null.
 */
using System;
using System.Collections.Generic;

using Zenrilio.Core.Infrastructure.ClientVersion;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.Core.SyncDomain.Enums;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.WebSyncClient;

using log4net;

namespace Zenrilio.SyncCore.Common.Services
{
    public class SynchroSettingsService : ISynchroSettingsService
    {
        private ISyncHighLevelClient _highLevelClient;
        private static readonly ILog Log = LogManager.GetLogger(typeof(SynchroSettingsService));

        public SynchroSettingsService(ISyncHighLevelClient syncHighLevelClient)
        {
            _highLevelClient = syncHighLevelClient;
        }

        public SyncSettingsDto ProcessSettings(DateTime? lastSyncDate, ClientVersion clientVersion)
        {
            SyncSettingsDto settings = _highLevelClient.GetSyncSettings(lastSyncDate, clientVersion);
            // The defaults are an idle time of 1, the default WebsiteTypeEnum value, no active
            // warehouses and zero product and picture counts, so a null reply never reaches
            // callers.
            if (settings == null)
            {
                Log.Info("Brak ustawień klienta, wczytanie ustawień domyślnych");
                settings = new SyncSettingsDto
                    {
                        SynchronizationIdleTime = 1,
                        WebsiteType = default(WebsiteTypeEnum),
                        ActiveWarehouses = new List<int>(),
                        AmountOfProducts = 0,
                        AmountOfPictures = 0
                    };
            }
            else
            {
                Log.Info("Wczytanie ustawień klienta");                
            }
            return settings;
        }
    }
}
