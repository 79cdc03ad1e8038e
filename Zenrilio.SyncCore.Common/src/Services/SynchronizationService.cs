/*
 * Runs the long-lived synchronization loop and the one-off actions around it: first-run
 * preparation, clearing the local database, recovery, deletion and attaching to an existing
 * website. RunStandardSynchronization repeatedly fetches settings from the sync data client,
 * stores them locally, passes the changed data to the import service and the settings to the
 * export service, then waits with a cancellable delay. The one-off actions call the export service
 * for the remote part and the local database for the local part, raising marquee and disable
 * progress events around the work. Handlers registered here also reach both child services.
 */
using AutoMapper;
using Zenrilio.Core.Infrastructure.ClientVersion;
using Zenrilio.Core.Infrastructure.ExtensionMethods;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.Core.SyncDomain.Enums;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncCore.Common.Exceptions;
using Zenrilio.SyncCore.Common.ExtensionMethods;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.Interfaces.DbOperations;
using Zenrilio.SyncCore.Common.WebSyncClient;
using log4net;
using System;
using System.Threading;

namespace Zenrilio.SyncCore.Common.Services
{
    public class SynchronizationService : ISynchronizationService
    {
        private ISynchroExportService _exportService;
        private ISynchroImportService _importService;
        private ISyncDataClient _syncDataClient;
        private IDbOperationManager _dbOperationManager;
        private Func<ISyncBaseLocalDB> _synchroLocalDBLocator;
        private IProductDBApi _productDbApi;
        private readonly ISyncAppSettingsService _syncAppSettingsService;

        private event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Replaced in the constructor by a logger named after the runtime type name, so a subclass
        /// logs under its own name.
        /// </summary>
        private ILog Log = LogManager.GetLogger(typeof(SynchronizationService));

        /// <summary>
        /// Base wait unit in milliseconds, one minute; the other waits are multiples of it.
        /// </summary>
        private int _syncInterval = 60000;

        public SynchronizationService(Func<ISyncBaseLocalDB> synchroLocalDBLocator, ISynchroExportService exportService, 
            ISynchroImportService importService, IProductDBApi productDbApi, ISyncDataClient syncDataClient,
            ISyncAppSettingsService syncAppSettingsService, IDbOperationManager dbOperationManager)
        {
            _synchroLocalDBLocator = synchroLocalDBLocator;
            _exportService = exportService;
            _importService = importService;
            _productDbApi = productDbApi;
            _syncDataClient = syncDataClient;
            this._syncAppSettingsService = syncAppSettingsService ?? throw new ArgumentNullException(nameof(syncAppSettingsService));
            _dbOperationManager = dbOperationManager;

            Log = LogManager.GetLogger(this.GetType().Name);
        }

        public void SendDataToWizard()
        {
            _exportService.SendWizardRegistrationData();
        }

        public string SendDataToUpgradeWizard()
        {
            return _exportService.SendWizardUpgradeData();
        }

        public void RunStandardSynchronization(CancellationToken cancellationToken, ClientVersion clientVersion)
        {
            Log.Info("Uruchomienie głównej pętli importu-eksportu");

            // Kept across passes so the one-time start runs only once; an exception before it
            // becomes true makes the next pass try the start again.
            var syncStarted = false;
            StartSyncDto syncStartedDetails = new StartSyncDto();
            FailedSynchroObjects failedSynchroObjs = new FailedSynchroObjects();
            // Starts as FirstConfiguration so the first pass cannot trigger the StartSync restart
            // below.
            WebsiteStatus lastWebsiteStatus = WebsiteStatus.FirstConfiguration;

            while (true)
            {
                Log.Info("Rozpoczęcie synchronizacji");
                cancellationToken.ThrowIfCancellationRequested();
                ISyncBaseLocalDB baseLocalDb = _synchroLocalDBLocator.Invoke();

                // While the local database is converting, the loop only waits five minutes and
                // checks again, without contacting the server.
                if (baseLocalDb.IsInConversionMode())
                {
                    Delay(5 * _syncInterval, cancellationToken);
                    continue;
                }

                try
                {
                    OnProgressMarque();
                    //wykonanie jednorazowe

                    if (!syncStarted)
                    {
                        _dbOperationManager.RunPendingOperations();

                        syncStartedDetails = _syncDataClient.StartSync();

                        if (!syncStartedDetails.AgreementSigned)
                        {
                            throw new AgreementNotSignedException();
                        }

                        syncStarted = true;
                    }

                    SyncImportDataDto syncImportData = _syncDataClient.GetSyncSettings(baseLocalDb.GetLastSyncDate());
                    SyncSettingsDto syncSettingsDto = syncImportData.SyncSettingsDto;

                    var sklepPausedToEnabled = syncSettingsDto.WebsiteStatus == WebsiteStatus.Paused || syncSettingsDto.WebsiteStatus == WebsiteStatus.InitialPause;
                    // A move from Suspended on the previous pass to Paused or InitialPause calls
                    // StartSync again, so fresh start details are merged below.
                    if (lastWebsiteStatus == WebsiteStatus.Suspended && sklepPausedToEnabled)
                    {
                        syncStartedDetails = _syncDataClient.StartSync();
                        syncStarted = true;
                    }

                    lastWebsiteStatus = syncSettingsDto.WebsiteStatus;

                    SyncSettingsDtoAPI syncStatusApi = Mapper.Map<SyncSettingsDtoAPI>(syncSettingsDto);
                    // Overlays the start details onto the mapped settings, so the local database
                    // receives both in one object.
                    Mapper.Map(syncStartedDetails, syncStatusApi);

                    // Saved before the Deleted and Suspended checks, so the local side records
                    // those statuses too.
                    baseLocalDb.SaveAndProcessSyncSettings(syncStatusApi);

                    if (syncSettingsDto.WebsiteStatus == WebsiteStatus.Deleted)
                    {
                        throw new WebsiteDeletedException("Witryna została usunięta");
                    }

                    if (syncSettingsDto.WebsiteStatus == WebsiteStatus.Suspended)
                    {
                        // A suspended website skips saving the sync date and the import and
                        // export, and is checked again after one minute.
                        Delay(_syncInterval, cancellationToken);
                        continue;
                    }

                    _syncDataClient.SaveLastSyncDate(syncSettingsDto.LastSyncDate);

                    if(syncSettingsDto.LicenseStatus != LicenseStatus.Active)
                    {
                        Log.Error("Brak aktywnej licencji.");
                        // An inactive license or an unfinished first configuration ends the loop
                        // and the method returns normally, with the settings already saved.
                        break;
                    }

                    if (syncSettingsDto.WebsiteStatus == WebsiteStatus.FirstConfiguration)
                    {
                        Log.Error("Uruchom kreator w programie");
                        break;
                    }
                    else
                    {
                        baseLocalDb.SetSynchroStatus(SynchronizationStateEnumAPI.InProgress);
                    }

                    // External product database websites still get their settings saved and the
                    // idle wait, but no import or export.
                    if (syncSettingsDto.WebsiteType != WebsiteTypeEnum.ExternalProductDatabase)
                    {
                        _importService.StandardSynchronization(syncImportData.ChangedDataDto);
                        _exportService.StandardSynchronization(syncSettingsDto, failedSynchroObjs);
                    }

                    Log.Info($"Czas oczekiwania do kolejnej synchronizacji: {syncSettingsDto.SynchronizationIdleTime} minut");

                    // SynchronizationIdleTime is in minutes: 15 gives 15 x 60000 = 900000 ms. The
                    // OnProgressDisable call below runs only after a full pass, not after continue
                    // or break.
                    Delay(syncSettingsDto.SynchronizationIdleTime * _syncInterval, cancellationToken);

                    OnProgressDisable();
                }
                catch (SyncApiException ex)
                {
                    // Only SyncApiException is handled here: it is logged and the loop retries
                    // after one minute; any other exception type ends the method.
                    Log.LogException(ex, _syncAppSettingsService.ExtendedLogging);

                    // When cancelled, the wait is skipped and the ThrowIfCancellationRequested at
                    // the top of the next pass ends the loop.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        Delay(_syncInterval, cancellationToken);
                    }
                }
            }
        }

        public bool PrepareFirstRun()
        {
            var localDb = _synchroLocalDBLocator.Invoke();

            var status = localDb.GetSynchroStatus();

            var result = true;

            if (status == SynchronizationStateEnumAPI.NotSet)
            {
                // Only a NotSet status triggers fillout and then tracking; && skips tracking when
                // fillout fails, and any other status returns true.
                result = localDb.Fillout() && localDb.ProcessTracking();
            }

            return result;
        }

        public bool ClearLocalDB()
        {
            var localDb = _synchroLocalDBLocator.Invoke();
            bool result = false;
            int repeat = 3;
            int iter = 0;
            // iter++ < repeat allows at most three attempts (iter 0, 1 and 2) and stops at the
            // first success.
            while (!result && iter++ < repeat)
            {
                result = localDb.ClearLocalDB();
            }
            return result;
        }

        public bool SimpleRecovery(string email, string pass)
        {
            var credentials =
                new AdminCredentialsDto()
                {
                    Login = email,
                    SecurityToken = pass
                };

            // A refused remote start returns before any progress event is raised.
            if (!_exportService.StartSimpleRecovery(credentials))
            {
                return false;
            }

            Log.Warn("Rozpoczęcie przywracania witryny");
            OnProgressMarque();

            // Without V2 support the method returns false, even though the remote side has already
            // started recovery.
            if (_synchroLocalDBLocator.Invoke() is ISyncBaseLocalDB_V2 localDb)
            {
                if (localDb.SimpleRecovery())
                {
                    _exportService.MarkSimpleRecoveryDone();

                    Log.Warn("Przywracanie witryny zakończone");
                    OnProgressDisable();
                    return true;
                }
                OnProgressDisable();
                return false;
            }
            OnProgressDisable();
            return false;
        }

        public bool DeleteWebsiteOnDemand(string email, string password)
        {
            Log.Warn("Rozpoczęcie usuwania witryny");
            OnProgressMarque();

            var credentials =
                new AdminCredentialsDto()
                {
                    Login = email,
                    SecurityToken = password
                };

            if (_exportService.DeleteWebsite(credentials))
            {
                // Uses the retrying ClearLocalDB above, so the local wipe gets up to three
                // attempts after the remote delete succeeds.
                var cleared = ClearLocalDB();
                OnProgressDisable();
                return cleared;
            }
            else
            {
                OnProgressDisable();
                return false;
            }
        }

        public bool AttachToExistingWebsite(string email, string password, string website, string connection, out string apiKey)
        {
            Log.Warn("Rozpoczęcie podłączania do istniejącej witryny");
            OnProgressMarque();

            var credentials =
                new AdminCredentialsWebsiteDto()
                {
                    Login = email,
                    SecurityToken = password,
                    Website = website
                };

            // apiKey keeps the returned value even when a later step fails and false is returned.
            apiKey = _exportService.AttachToExistingWebsite(credentials);

            if (!String.IsNullOrEmpty(apiKey))
            {
                var localDb = _synchroLocalDBLocator.Invoke();

                // Cleared once, without the retries of ClearLocalDB; the key and Completed status
                // are written only after clearing, fillout and tracking all succeed.
                if (localDb.ClearLocalDB())
                {
                    if (localDb.Fillout() && localDb.ProcessTracking())
                    {
                        _productDbApi.UpdateApiKey(connection, apiKey);
                        _productDbApi.UpdateSyncStatus(connection, (int)SynchronizationStateEnumAPI.Completed);

                        Log.Warn("Podłączanie do istniejącej witryny zakończone");
                        OnProgressDisable();
                        return true;
                    }

                }
            }
            OnProgressDisable();
            return false;
        }

        public string GetAgreementUrl()
        {
            return _syncDataClient.GetAgreementUrl();
        }

        private void Delay(int interval, CancellationToken token)
        {
            try
            {
                // Wait wraps a cancelled delay in AggregateException, and rethrowing through the
                // token turns it into OperationCanceledException for the loop; an
                // AggregateException without cancellation is absorbed and the wait simply ends.
                TaskEx.Delay(interval, token).Wait();
            }
            catch (AggregateException)
            {
                token.ThrowIfCancellationRequested();
            }
        }

        public void RegisterProgressChangedHandler(EventHandler<ProgressChangedEventArgs> handler)
        {
            // The null-conditional calls skip a missing child service; the same handler then
            // receives events from the import service, the export service and this service.
            this._exportService?.RegisterProgressChangedHandler(handler);
            this._importService?.RegisterProgressChangedHandler(handler);

            this.ProgressChanged += handler;
        }

        protected virtual void OnProgressChanged(double partCompleted)
        {
            if (ProgressChanged != null)
            {
                // Converts the fraction to a percentage, so 0.25 becomes 25.
                var args = new ProgressChangedEventArgs((partCompleted * 100), false);
                ProgressChanged(this, args);
            }
        }

        protected virtual void OnProgressDisable()
        {
            if (ProgressChanged != null)
            {
                var args = new ProgressChangedEventArgs(0, false);
                ProgressChanged(this, args);
            }
        }

        protected virtual void OnProgressMarque()
        {
            if (ProgressChanged != null)
            {
                var args = new ProgressChangedEventArgs(0, true);
                ProgressChanged(this, args);
            }
        }
    }
}
