/*
 * Applies a batch of changes fetched from the web side to the local database and connector, then
 * tells the web client which changes were handled. StandardSynchronization is the entry point: it
 * runs the fillout, orders, warehouses, pictures, newsletter and dimensions steps in that order,
 * and each step returns at once when its part of the input is null. Newer features run only when
 * the object returned by a locator also implements a versioned interface such as
 * ISyncBaseLocalDB_V4; an older local implementation skips them without a message. Progress is
 * raised through a private event that callers join through RegisterProgressChangedHandler.
 */
using AutoMapper;
using Zenrilio.Core.Infrastructure.ExtensionMethods;
using Zenrilio.Core.SyncDomain;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.Core.SyncDomain.Enums;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.WebSyncClient;
using log4net;
using Ninject;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using TrackingProductDto = Zenrilio.Core.SyncDomain.DTO.TrackingProductDto;
using TrackingProductDtoAPI = Zenrilio.ConnectorAPI.DTO.TrackingProductDtoAPI;

namespace Zenrilio.SyncCore.Common.Services
{
    public class SynchroImportService : ISynchroImportService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SynchroImportService));

        private readonly ISyncHighLevelClient _highLevelClient;
        /// <summary>
        /// Invoked again in each step rather than stored, so each step works with whatever instance
        /// the locator returns at that moment.
        /// </summary>
        private readonly Func<ISyncBaseLocalDB> _baseLocalDBLocator;
        private readonly Func<ISyncBaseLocalConnector> _baseLocalConnectorLocator;
        private readonly IApplicationData _applicationData;
        private readonly IWebSyncExportClient _websyncExportClient;
        private readonly ISyncAppSettingsService _syncAppSettingsService;

        /// <summary>
        /// Private event; RegisterProgressChangedHandler is the only way to add a handler, and no
        /// member here removes one.
        /// </summary>
        private event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public SynchroImportService(ISyncHighLevelClient syncHighLevelClient,
            Func<ISyncBaseLocalDB> baseLocalDBLocator,
            Func<ISyncBaseLocalConnector> baseLocalConnectorLocator,
            IApplicationData app,
            IWebSyncExportClient websyncExportClient,
            ISyncAppSettingsService syncAppSettingsService)
        {
            _highLevelClient = syncHighLevelClient;
            _baseLocalDBLocator = baseLocalDBLocator;
            _baseLocalConnectorLocator = baseLocalConnectorLocator;
            _applicationData = app;
            _websyncExportClient = websyncExportClient;
            this._syncAppSettingsService = syncAppSettingsService ?? throw new ArgumentNullException(nameof(syncAppSettingsService));
        }

        public void StandardSynchronization(SyncChangedDataDto syncChangedData)
        {
            var moduleName = Process.GetCurrentProcess().MainModule.ModuleName;
            Log.Warn($"{moduleName}: Rozpoczecie standardowego synchronizowania danych - import");

            // Timing and the closing log entry happen even when syncChangedData is null, in which
            // case only the two log entries are written.
            var timeStart = DateTime.Now;

            if (syncChangedData != null)
            {
                // Nothing in this method catches, so the steps rely on their own try blocks; an
                // exception that escapes one step skips every step after it.
                ForceFillout(syncChangedData.FilloutTypes);
                SaveImportedOrders(syncChangedData.PendingOrders);
                SaveImportedChangedActiveWarehouses(syncChangedData.ChangedWarehouses);
                SaveImportedChangedPicturesLimit(syncChangedData.DeletedPictures);
                SaveImportedChangedNewsletterEmails(syncChangedData.Newsletter);
                SaveImportedDimensions(syncChangedData.Dimensions);
            }

            var duration = DateTime.Now - timeStart;
            Log.Warn($"Zakonczenie standardowego synchronizowania danych - import, całkowity czas trwania: {duration}");
        }

        private void ForceFillout(IList<FilloutType> filloutToForce)
        {
            if (filloutToForce == null || !filloutToForce.Any())
            {
                return;
            }
            foreach (var fillout in filloutToForce)
            {
                // Only MeasurementUnits is acted on; other fillout types are ignored, and a
                // duplicate entry runs the fillout a second time.
                if (fillout == FilloutType.MeasurementUnits)
                {
                    ForceMeasurementUnitsFillout();
                }
            }
        }
        private void ForceMeasurementUnitsFillout()
        {
            if (_baseLocalDBLocator.Invoke() is ISyncBaseLocalDB_V10 baseLocalDB)
            {
                try
                {
                    // The fillout is reported done to the web client only when the local call
                    // returns true; a false result or an exception leaves it unreported.
                    if (baseLocalDB.MeasurementUnitsAndProductMeasurementUnitsFillout())
                    {
                        _websyncExportClient.MarkFilloutDone(FilloutType.MeasurementUnits);
                    }
                }
                catch (Exception e)
                {
                    Log.LogException(e, _syncAppSettingsService.ExtendedLogging);
                }
            }
        }

        private void SaveImportedOrders(PendingOrdersDto pendingOrders)
        {
            if (pendingOrders == null)
            {
                return;
            }
            var localConnector = _baseLocalConnectorLocator.Invoke();
            var localDb = _baseLocalDBLocator.Invoke();
            try
            {
                if (pendingOrders.Orders != null && pendingOrders.Orders.Count > 0)
                {
                    int progressIterator = 0;

                    Log.Info($"  Liczba zamówień do przetworzenia: {pendingOrders.Orders.Count}");

                    var packageIterator = 1;
                    // Parsing throws if the setting is missing or not a number; the catch below
                    // logs it and ProcessWebsiteInfo is then skipped. A value of 0 makes the first
                    // package empty, so the loop never runs and no orders are fetched.
                    int ordersPackageSize = int.Parse(ConfigurationManager.AppSettings["OrdersPackageSize"]);
                    var ordersIds =
                        pendingOrders.Orders.Take(ordersPackageSize).ToList();
                    while (ordersIds.Count > 0)
                    {
                        // Progress is the share of ids before the current package: with 250 ids
                        // and a package size of 100 the loop reports 0, 0.4 and 0.8 for packages
                        // of 100, 100 and 50 ids, ends when Skip(300) yields nothing, and the call
                        // after the loop reports 1.
                        OnProgressChanged((double)(progressIterator++ * ordersPackageSize) / pendingOrders.Orders.Count);

                        Log.Info($"    Pakiet {packageIterator}: {ordersIds.Count} zamówień");

                        // Full order data is fetched per package; an empty reply skips mapping and
                        // processing, but the loop still advances to the next slice.
                        var pendingOrdersListDto = _websyncExportClient.GetOrders(ordersIds);

                        if (pendingOrdersListDto.Count > 0)
                        {
                            var orders = Mapper.Map<IList<OrderDtoAPI>>(pendingOrdersListDto);

                            localConnector.ProcessOrders(
                                orders,
                                Mapper.Map<ServiceArgsDtoAPI>(_applicationData.LaunchArguments));
                        }

                        // packageIterator counts the packages already taken, so skipping
                        // packageIterator times the package size selects the next slice of ids.
                        ordersIds = pendingOrders.Orders
                            .Skip(packageIterator * ordersPackageSize)
                            .Take(ordersPackageSize).ToList();
                        packageIterator++;
                    }
                    OnProgressChanged(1);
                }
                else
                {
                    Log.Info($"  Brak zamówień");
                }
                // Runs whether or not there were orders, so the local pending-order count is
                // refreshed on every call with non-null input; it is skipped only when a step
                // above throws.
                localDb.ProcessWebsiteInfo(
                    new WebsiteInfoDtoAPI() { NumberOfPendingOrders = pendingOrders.NumberOfPendingOrders });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, _syncAppSettingsService.ExtendedLogging);
            }
        }

        private void SaveImportedChangedActiveWarehouses(IList<int> warehousesIds)
        {
            if (warehousesIds == null)
            {
                return;
            }
            var localDb = _baseLocalDBLocator.Invoke();
            try
            {
                if (warehousesIds.Count > 0)
                {
                    Log.Info($"  Zmian magazynów: {warehousesIds.Count}");

                    localDb.MarkChangedWarehouses(warehousesIds);
                }
                else
                {
                    Log.Info($"  Brak zmian magazynów");
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, _syncAppSettingsService.ExtendedLogging);
            }
        }

        private void SaveImportedChangedPicturesLimit(IList<int> deleted)
        {
            if (deleted == null)
            {
                return;
            }
            var localDb = _baseLocalDBLocator.Invoke();
            try
            {
                if (deleted.Count > 0)
                {
                    Log.Info($"  Zmieniona ilość obrazków");

                    // Local marking needs the V2 interface, but the web client is told about the
                    // deleted pictures either way.
                    if (localDb is ISyncBaseLocalDB_V2 baseLocalDB)
                    {
                        baseLocalDB.MarkDeletedPictures(deleted);
                    }
                    _websyncExportClient.MarkDeletedPictures(deleted);
                }
                else
                {
                    Log.Info($"  Brak zmian obrazków");
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, _syncAppSettingsService.ExtendedLogging);
            }
        }

        private void SaveImportedChangedNewsletterEmails(NewsletterEmailsDto newsletterEmails)
        {
            if (newsletterEmails == null)
            {
                return;
            }
            // The subscribed and unsubscribed lists are handled independently; a null or empty
            // list only logs and does not stop the other from being processed.
            if (_baseLocalConnectorLocator.Invoke() is ISyncBaseLocalConnector_V2 localConnector)
            {
                if (newsletterEmails.Subscribed != null && newsletterEmails.Subscribed.Count > 0)
                {
                    Log.Info($"  Adresy e-mail dodane do newslettera: {newsletterEmails.Subscribed.Count}");

                    var dtoItems = Mapper.Map<IList<TrackingNewsletterDtoAPI>>(newsletterEmails.Subscribed);

                    localConnector.ProcessSubscribedNewsletterEmails(dtoItems);
                }
                else
                {
                    Log.Info($"  Brak adresów e-mail dodanych do newslettera.");
                }

                if (newsletterEmails.Unsubscribed != null && newsletterEmails.Unsubscribed.Count > 0)
                {
                    Log.Info($"  Adresy e-mail usunięte z newslettera: {newsletterEmails.Unsubscribed.Count}");

                    var dtoItems = Mapper.Map<IList<TrackingNewsletterDtoAPI>>(newsletterEmails.Unsubscribed);

                    localConnector.ProcessUnsubscribedNewsletterEmails(dtoItems);
                }
                else
                {
                    Log.Info($"  Brak adresów e-mail usuniętych z newslettera.");
                }
            }
            // Runs even when the connector lacks V2. The web client is told first, and local rows
            // are marked only after that call returns without throwing.
            if (_baseLocalDBLocator.Invoke() is ISyncBaseLocalDB_V3 baseLocalDb)
            {
                var changedNewsletterEmailsIds = baseLocalDb.GetChangedNewsletterEmailsZenrilioIds();
                if (changedNewsletterEmailsIds != null && changedNewsletterEmailsIds.Count > 0)
                {
                    _websyncExportClient.MarkChangedNewsletterEmails(changedNewsletterEmailsIds);
                    baseLocalDb.MarkChangedNewsletterEmailsIdsByZenrilioId(changedNewsletterEmailsIds);
                }
            }
        }

        private void SaveImportedDimensions(IList<TrackingProductDto> changesCloud)
        {
            if (changesCloud == null)
            {
                return;
            }
            if (_baseLocalDBLocator.Invoke() is ISyncBaseLocalDB_V4 baseLocalDB)
            {
                try
                {
                    if (changesCloud.Count > 0)
                    {
                        // Local dimension changes are read only when the cloud sent some, and
                        // serve only to decide which cloud entries win.
                        var changesSub = baseLocalDB.GetChangedDimensions();
                        var changes = CompareDimensionChanges(changesCloud, changesSub);
                        foreach (var change in changes)
                        {
                            baseLocalDB.UpdateChangedDimensions(change);
                        }
                        // Every cloud product id is marked, including entries left out because the
                        // local change was not older.
                        _websyncExportClient.MarkChangedDimensions(changesCloud.Select(x => x.ZenrilioProductId).ToList());
                    }
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, _syncAppSettingsService.ExtendedLogging);
                }
            }
        }

        /// <summary>
        /// Builds the cloud entries to apply locally: those with no local change for the same
        /// ZenrilioProductId, followed by those whose TimestampUTC is strictly later than the local
        /// one. For example, cloud ids 1 and 2 against a local change for id 2 with an equal
        /// timestamp yield only id 1; a later cloud timestamp for id 2 would add it after id 1. If
        /// the local list holds an id twice, First compares against its first entry.
        /// </summary>
        private IList<TrackingProductDtoAPI> CompareDimensionChanges(IList<TrackingProductDto> changesCloud, IList<Zenrilio.ConnectorAPI.DTO.TrackingProductDtoAPI> changesSub)
        {
            List<Zenrilio.ConnectorAPI.DTO.TrackingProductDtoAPI> changes = new List<Zenrilio.ConnectorAPI.DTO.TrackingProductDtoAPI>();
            var changesSubZenrilioProductIds = changesSub.Select(x => x.ZenrilioProductId).ToList();
            foreach (var newDimension in changesCloud.Where(x => !changesSubZenrilioProductIds.Contains(x.ZenrilioProductId)))
            {
                changes.Add(Mapper.Map<Zenrilio.ConnectorAPI.DTO.TrackingProductDtoAPI>(newDimension));
            }
            foreach (var dimension in changesCloud.Where(x => changesSubZenrilioProductIds.Contains(x.ZenrilioProductId)))
            {
                if (dimension.TimestampUTC > changesSub.First(x => x.ZenrilioProductId == dimension.ZenrilioProductId).TimestampUTC)
                {
                    changes.Add(Mapper.Map<TrackingProductDtoAPI>(dimension));
                }
            }
            return changes;
        }

        public void RegisterProgressChangedHandler(EventHandler<ProgressChangedEventArgs> handler)
        {
            this.ProgressChanged += handler;
        }

        /// <summary>
        /// Scales the fraction to a percentage, so 0.4 becomes 40; with no subscribers nothing is
        /// raised.
        /// </summary>
        protected virtual void OnProgressChanged(double partCompleted)
        {
            if (ProgressChanged != null)
            {
                var args = new ProgressChangedEventArgs((partCompleted * 100), false);
                ProgressChanged(this, args);
            }
        }

        /// <summary>
        /// Resets progress to 0 with the flag false.
        /// </summary>
        protected virtual void OnProgressDisable()
        {
            if (ProgressChanged != null)
            {
                var args = new ProgressChangedEventArgs(0, false);
                ProgressChanged(this, args);
            }
        }

        /// <summary>
        /// Raises 0 with the flag set to true, the only method in this class that passes true.
        /// </summary>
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
