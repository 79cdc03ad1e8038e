/*
 * Runs SynchronizationService.RunStandardSynchronization against fakes and uses the recorded call
 * names to check which steps ran for each licence and website status. Run builds a data client
 * whose StartSync and GetSyncSettings return the chosen statuses. It wires that client together
 * with the local database, import, export and operation fakes held in fields, and returns what the
 * run threw. xUnit creates a new instance for each test, so every test starts with empty call
 * lists.
 */
using System;
using System.Threading;
using Xunit;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.Core.Infrastructure.ClientVersion;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.Core.SyncDomain.Enums;
using Zenrilio.SyncCore.Common;
using Zenrilio.SyncCore.Common.Exceptions;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.Interfaces.DbOperations;
using Zenrilio.SyncCore.Common.ServiceArguments;
using Zenrilio.SyncCore.Common.Services;
using Zenrilio.SyncCore.Common.WebSyncClient;

namespace Zenrilio.Tests.Part002
{
    [Collection("AutoMapper")]
    public class SynchronizationServiceTests
    {
        /// <summary>
        /// These fakes are fields so that tests can inspect their calls after Run.
        /// </summary>
        private readonly Fake<ISyncBaseLocalDB> _localDb = new Fake<ISyncBaseLocalDB>();
        private readonly Fake<ISynchroImportService> _import = new Fake<ISynchroImportService>();
        private readonly Fake<ISynchroExportService> _export = new Fake<ISynchroExportService>();
        private readonly Fake<IDbOperationManager> _operations = new Fake<IDbOperationManager>();
        /// <summary>
        /// Assigned in Run, because its answers depend on the statuses under test.
        /// </summary>
        private Fake<ISyncDataClient> _dataClient;

        private Exception Run(LicenseStatus licence, WebsiteStatus website)
        {
            new ModuleInitializer().RegisterProfiles();
            // Every other method answers null, which Fake turns into the default value for
            // value-type returns.
            _dataClient = new Fake<ISyncDataClient>((name, args) =>
                name == "StartSync" ? new StartSyncDto { AgreementSigned = true, WebsiteName = "Sklep" }
                : name == "GetSyncSettings" ? new SyncImportDataDto
                {
                    SyncSettingsDto = new SyncSettingsDto { LicenseStatus = licence, WebsiteStatus = website, WebsiteType = WebsiteTypeEnum.Web, LastSyncDate = new DateTime(2026, 5, 1) },
                    ChangedDataDto = new SyncChangedDataDto()
                }
                : (object)null);
            var settings = new Fake<ISyncAppSettingsService>().Object;
            // The local database is passed as a factory that returns the same fake on every call,
            // so all its calls land in one list.
            var service = new SynchronizationService(() => _localDb.Object, _export.Object, _import.Object,
                new Fake<IProductDBApi>().Object, _dataClient.Object, settings, _operations.Object);
            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20)))
            {
                // The token cancels after twenty seconds, which bounds how long a run that doesn't
                // stop by itself can take.
                return Record.Exception(() => service.RunStandardSynchronization(cts.Token, new ClientVersion("1.0.0.0", ClientType.InsertGT)));
            }
        }

        [Fact]
        public void InactiveLicenceStopsTheLoopBeforeImportAndExport()
        {
            // An expired licence returns without an exception. Pending operations run, settings
            // are fetched and saved, and the last sync date is saved. Import, export and the
            // status update do not run.
            Assert.Null(Run(LicenseStatus.Expired, WebsiteStatus.Online));
            Assert.Equal(new[] { "RunPendingOperations" }, _operations.Calls);
            Assert.Equal(new[] { "StartSync", "GetSyncSettings", "SaveLastSyncDate" }, _dataClient.Calls);
            Assert.Contains("SaveAndProcessSyncSettings", _localDb.Calls);
            Assert.DoesNotContain("SetSynchroStatus", _localDb.Calls);
            Assert.Empty(_import.Calls);
            Assert.Empty(_export.Calls);
        }

        [Fact]
        public void AFailingDatabaseUpdateStepStopsTheStepsWithItsError()
        {
            // Every call on step throws, and the provider returns that step twice, so a single Up
            // in its calls shows the manager stopped at the first failure.
            var step = new Fake<IDbOperation>((name, args) => throw new InvalidOperationException("krok"));
            var provider = new Fake<IDbOperationProvider>((name, args) => new[] { step.Object, step.Object });
            var launch = new SyncLaunchArgs { DataSource = "127.0.0.1,14330", InitialCatalog = "erp", DatabaseUserUserName = "sa", DatabaseUserPassword = "sa" };

            Assert.Equal("krok", Assert.Throws<InvalidOperationException>(() => new DbOperationManager(launch, provider.Object).RunPendingOperations()).Message);
            Assert.Equal(new[] { "Up" }, step.Calls);
            Assert.Equal(new[] { "GetPendingOperations" }, provider.Calls);
        }

        [Fact]
        public void FirstConfigurationStopsTheLoopBeforeImportAndExport()
        {
            // First configuration also stops the loop early, but the last sync date is still
            // saved.
            Assert.Null(Run(LicenseStatus.Active, WebsiteStatus.FirstConfiguration));
            Assert.Contains("SaveLastSyncDate", _dataClient.Calls);
            Assert.DoesNotContain("SetSynchroStatus", _localDb.Calls);
            Assert.Empty(_import.Calls);
            Assert.Empty(_export.Calls);
        }

        [Fact]
        public void DeletedWebsiteThrowsAfterSavingTheSettings()
        {
            // A deleted website throws WebsiteDeletedException after the settings are saved but
            // before the last sync date is saved.
            Assert.IsType<WebsiteDeletedException>(Run(LicenseStatus.Active, WebsiteStatus.Deleted));
            Assert.Contains("SaveAndProcessSyncSettings", _localDb.Calls);
            Assert.DoesNotContain("SaveLastSyncDate", _dataClient.Calls);
            Assert.Empty(_import.Calls);
        }
    }
}
