using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Ninject;
using Xunit;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.Services;
using Zenrilio.SyncCore.Common.WebSyncClient;
using Zenrilio.Tests.Part007App;

namespace Zenrilio.Tests.JobsGT
{
    /// <summary>The synchronizer's GT jobs over the SQL and web stand-ins, each through the program's own code.</summary>
    [Collection("AutoMapper")]
    public class GtJobsTests
    {
        /// <summary>
        /// The start command (Mono, the built program, start.sh's GT arguments, -silent): while another workstation
        /// holds the database's lock (sp_getapplock) the program waits for it; without it the program loads the
        /// connector, takes the lock, starts the sync loop and stops at the licence check.
        /// </summary>
        [Fact]
        public void StartRunsTheSyncLoopBehindTheWorkstationLockUntilTheLicenceCheck()
        {
            string localAppData = Path.Combine(Path.GetTempPath(), "jobsgt-" + Guid.NewGuid().ToString("N"));
            DateTime started = DateTime.UtcNow;
            var log = new List<string>();
            try
            {
                using (var other = new SqlConnection(AppRun.Connection + ";Pooling=false"))
                using (var take = new SqlCommand("sp_getapplock", other) { CommandType = CommandType.StoredProcedure })
                {
                    other.Open();
                    take.Parameters.AddWithValue("@Resource", "SynchronizatorTorrorex");
                    take.Parameters.AddWithValue("@LockMode", "Exclusive");
                    take.Parameters.AddWithValue("@LockOwner", "Session");
                    take.Parameters.AddWithValue("@LockTimeout", 0);
                    take.Parameters.Add("@Result", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                    take.ExecuteNonQuery();
                    Assert.Equal(0, (int)take.Parameters["@Result"].Value);
                    using (var program = GtProgram.Start(localAppData, log, "-silent"))
                    {
                        bool waited = GtProgram.WaitFor(log, "Synchronizacja jest już uruchomiona na innym stanowisku.");
                        program.Kill();
                        program.WaitForExit(10000);
                        Assert.True(waited, string.Join("\n", log));
                    }
                }
                Assert.DoesNotContain(log, l => l.Contains("Brak aktywnej licencji"));

                log.Clear();
                using (var program = GtProgram.Start(localAppData, log, "-silent"))
                {
                    bool stopped = GtProgram.WaitFor(log, "Synchronizacja została zatrzymana z nieznanego powodu.");
                    program.Kill();
                    program.WaitForExit(10000);
                    Assert.True(stopped, string.Join("\n", log));
                }
                string[] steps = { "Brak dostępnych aktualizacji", "Próba połączenia z bazą danych", "Ładowanie modułów kernela dla produktu GT",
                    "Weryfikacja wersji bazy danych zakończona sukcesem", "Synchronizacja uruchomiona", "Brak aktywnej licencji.", "Synchronizacja zatrzymana:" };
                var at = steps.Select(s => log.FindIndex(l => l.Contains(s))).ToList();
                Assert.DoesNotContain(-1, at);
                Assert.Equal(at.OrderBy(i => i), at);
                Assert.True((DateTime)AppRun.WebState()["SyncStarted"] >= started);
                Assert.Equal((int)LicenseStatusAPI.NotActivated, Convert.ToInt32(AppRun.Scalar("SELECT mt_LicenseStatus FROM fnx__Zenrilio")));
            }
            finally
            {
                if (Directory.Exists(localAppData)) Directory.Delete(localAppData, true);
            }
        }

        /// <summary>
        /// Export as the sync loop runs it behind the licence check (settings from the shop saved, then the export
        /// service), two passes: the ERP's changed groups, products, prices, stock, customers and features of feature
        /// keys reach the shop and their tracking rows keep the shop's ids and are no longer waiting; a picture without
        /// its bytes ends no pass. A price changed after the sync time it was marked with still waits.
        /// </summary>
        [Fact]
        public void ExportSendsTheChangedErpDataToTheShopAndMarksIt()
        {
            using (IKernel kernel = GtProgram.Kernel())
            {
                var localDb = kernel.Get<ISyncBaseLocalDB>();
                Assert.True(kernel.Get<ISynchronizationService>().PrepareFirstRun());
                AppRun.Scalar("UPDATE sl_GrupaTw SET grt_Nazwa = grt_Nazwa; UPDATE tw__Towar SET tw_Nazwa = tw_Nazwa; UPDATE tw_Cena SET tc_CenaNetto1 = tc_CenaNetto1; "
                    + "UPDATE tw_Stan SET st_Stan = st_Stan; UPDATE kh__Kontrahent SET kh_EMail = kh_EMail");
                // A new product with no price on the second level (NULL, as the ERP's table allows).
                AppRun.Scalar("INSERT INTO tw__Towar (tw_Id, tw_Symbol, tw_Nazwa, tw_IdGrupa, tw_SklepInternet) VALUES (51, 'MISKA', 'Miska bambusowa', 1, 1); "
                    + "INSERT INTO tw_Cena (tc_Id, tc_IdTowar, tc_CenaNetto1, tc_CenaBrutto1) VALUES (51, 51, 15, 18.45); INSERT INTO tw_Stan VALUES (51, 1, 7); "
                    + "INSERT INTO tw_ZdjecieTw (zd_Id, zd_IdTowar, zd_Zdjecie) VALUES (51, 51, NULL); "
                    + "INSERT INTO sl_WlasciwCechTw VALUES (1, 'Kolor'); INSERT INTO sl_WlasciwoscCecha VALUES (1, 1, 1, 'Nowość')");
                var failed = new FailedSynchroObjects();
                Assert.True(Task.Run(() =>
                {
                    for (int pass = 0; pass < 2; pass++)
                    {
                        var settings = kernel.Get<ISyncDataClient>().GetSyncSettings(localDb.GetLastSyncDate()).SyncSettingsDto;
                        localDb.SaveAndProcessSyncSettings(Mapper.Map<SyncSettingsDtoAPI>(settings));
                        kernel.Get<ISynchroExportService>().StandardSynchronization(settings, failed);
                    }
                }).Wait(TimeSpan.FromMinutes(3)), "the export passes end");

                // The export marks a price with the time its run started; a price changed since still waits.
                var syncTime = DateTime.Now;
                Thread.Sleep(50);
                AppRun.Scalar("UPDATE tw_Cena SET tc_CenaBrutto1 = 19.68 WHERE tc_Id = 51");
                int priceId = Convert.ToInt32(AppRun.Scalar("SELECT mt_MultiStoreId1 FROM fnx_CenaTwSynch WHERE mt_SubiektId = 51"));
                localDb.MarkProductPricesUpdated(new[] { new IdPairAPI(51 * 100 + 1, priceId) }, syncTime);
                Assert.Equal(1, Convert.ToInt32(AppRun.Scalar("SELECT COUNT(*) FROM fnx_CenaTwSynch WHERE mt_SubiektId = 51 AND mt_LastSynchDate < mt_LastChangeDate")));
                Thread.Sleep(50);
                localDb.MarkProductPricesUpdated(new[] { new IdPairAPI(51 * 100 + 1, priceId) }, DateTime.Now);
            }

            // Tracking table, its ERP key as the shop knows it, the shop id column, the shop's kind of data; prices and
            // stock of the products the shop sells (tw_SklepInternet).
            const string ofShopProducts = " AND mt_SubiektProductId IN (SELECT tw_Id FROM tw__Towar WHERE tw_SklepInternet = 1)";
            var shop = AppRun.WebState()["Entities"];
            var sent = new[]
            {
                new[] { "fnx_GrupaTwSynch", "mt_SubiektId", "mt_MultiStoreId", "Groups", "" },
                new[] { "fnx_TowarSynch", "mt_SubiektId", "mt_MultiStoreId", "Products", "" },
                new[] { "fnx_CenaTwSynch", "mt_SubiektId * 100 + 1", "mt_MultiStoreId1", "ProductPrices", ofShopProducts },
                new[] { "fnx_StanSynch", "mt_Id", "mt_MultiStoreId", "ProductAmounts", ofShopProducts },
                new[] { "fnx_KontrahentSklepuSynch", "mt_SubiektId", "mt_MultiStoreId", "Customers", "" },
                new[] { "fnx_SlWlasciwoscCechaTwSynch", "mt_SubiektId", "mt_MultiStoreId", "FeatureKeyFeatures", "" },
            };
            foreach (var s in sent)
            {
                string tracked = $"FROM {s[0]} WHERE mt_StateId IN (1, 2){s[4]}";
                var rows = GtProgram.Rows($"SELECT {s[1]}, {s[2]} {tracked}");
                Assert.NotEmpty(rows);
                foreach (var row in rows)
                    Assert.Equal(row[0], (int?)shop[s[3]]?[row[1].ToString()]?["SubiektId"]);
                Assert.Equal(0, Convert.ToInt32(AppRun.Scalar($"SELECT COUNT(*) {tracked} AND (mt_LastSynchDate IS NULL OR mt_LastSynchDate <= mt_LastChangeDate)")));
            }
            // The new product's first price reaches the shop; the level without a price sends none.
            var missing = GtProgram.Rows("SELECT mt_MultiStoreId1, mt_MultiStoreId2 FROM fnx_CenaTwSynch WHERE mt_SubiektId = 51").Single();
            Assert.Equal(18.45m, (decimal)shop["ProductPrices"][missing[0].ToString()]["GrossPrice"]);
            Assert.Equal(DBNull.Value, missing[1]);
        }

        /// <summary>
        /// -send and -sendUpgrade as the context carries them out through the synchronization service: the ERP's
        /// company data reach the shop's wizard; -send keeps the wizard's address and marks the setup completed.
        /// </summary>
        [Fact]
        public void SendAndSendUpgradeGiveTheWizardTheCompanyData()
        {
            using (IKernel kernel = GtProgram.Kernel())
            {
                var service = kernel.Get<ISynchronizationService>();
                Assert.True(service.PrepareFirstRun());
                AppRun.Scalar("UPDATE fnx__Zenrilio SET mt_WizardAddress = NULL, mt_SyncState = " + (int)SynchronizationStateEnumAPI.InProgress);
                service.SendDataToWizard();
                var address = (string)AppRun.Scalar("SELECT mt_WizardAddress FROM fnx__Zenrilio");
                Assert.Equal((int)SynchronizationStateEnumAPI.Completed, Convert.ToInt32(AppRun.Scalar("SELECT mt_SyncState FROM fnx__Zenrilio")));
                string upgradeAddress = service.SendDataToUpgradeWizard();
                Assert.Equal(address, (string)AppRun.Scalar("SELECT mt_WizardAddress FROM fnx__Zenrilio"));

                var wizard = AppRun.WebState()["Wizard"];
                foreach (var sentTo in new[] { new { Address = address, Kind = "SendRequiredData" }, new { Address = upgradeAddress, Kind = "SendRequiredUpgradeData" } })
                {
                    var data = wizard[sentTo.Address.Substring(sentTo.Address.LastIndexOf('/') + 1)];
                    Assert.Equal(sentTo.Kind, (string)data["Kind"]);
                    Assert.Equal("Sklep Testowy", (string)data["Data"]["Company"]["Name"]);
                    Assert.Equal("5260250995", (string)data["Data"]["Company"]["NIP"]);
                }
            }
        }
    }
}
