using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AutoMapper;
using Newtonsoft.Json.Linq;
using Ninject;
using Xunit;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.Sync.App;
using Zenrilio.Sync.App.Properties;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.ServiceArguments;
using Zenrilio.SyncCore.Common.Services;
using Zenrilio.SyncCore.Common.WebSyncClient;
using Zenrilio.Tests.Part007App;

namespace Zenrilio.Tests.JobsNexo
{
    /// <summary>The synchronizer's Nexo jobs over the SQL and web stand-ins and the connector stand-in, through the program's own code.</summary>
    [Collection("AutoMapper")]
    public class NexoJobsTests : NexoProgram
    {
        /// <summary>
        /// The start command (Program.Main with start.sh's Nexo arguments), the first (no saved configuration): no
        /// password given, so the boss password form asks; a wrong one is refused by the connector, which ExternalWorkflow
        /// finds in the launcher's deployment, and the form asks again; with the right one the connector prepares its data
        /// and the sync loop stops at the licence check. The saved configuration keeps the password for the next start.
        /// </summary>
        [Fact]
        public void StartAsksTheBossPasswordUntilTheConnectorTakesItAndKeepsIt()
        {
            File.Delete(SyncLaunchArgsHelper.GetPodmiotConfigFilePath(AppRun.ConfigName));
            using (var app = new AppRun("Nexo", new[] { DeploymentsArg, "-silent" }))
            {
                // Asked before the kernel loads, then again when the connector refuses it, then with the wrong password message.
                app.Fill(app.Wait<ConfigurationForm>(), "OK", "zle");
                app.Fill(app.Wait<ConfigurationForm>(), "OK", "zle");
                ConfigurationForm again = app.Wait<ConfigurationForm>();
                Assert.Contains(AppRun.All(again).OfType<Label>(), l => l.Visible && l.Text == Resources.ConfigurationForm_BossPasswordIsIncorrect);
                app.Fill(again, "OK", "szef");
                app.WaitFor(() => AppRun.Logged(Resources.ZenrilioSyncApplicationContext_StopReason_Unknown));
                Assert.True(AppRun.Logged("Brak aktywnej licencji."));
            }

            Assert.True((bool)Data()["Filled"]);
            SyncLaunchArgs saved;
            SyncLaunchCommands commands;
            Assert.True(SyncLaunchArgsHelper.TryReadLaunchArguments(new[] { "-config", AppRun.ConfigName }, out saved, out commands, true));
            Assert.Equal("szef", saved.SubiektUserPass);
            Assert.Equal(Deployments, saved.NexoDeploymentsDirectory);
        }

        /// <summary>
        /// Export as the sync loop runs it behind the licence check (the shop's settings saved, then the export service):
        /// the connector's groups, products, prices and stock reach the shop and keep the shop's ids as sent.
        /// </summary>
        [Fact]
        public void ExportSendsTheConnectorsProductsToTheShopAndMarksThem()
        {
            using (IKernel kernel = Kernel())
                Export(kernel);

            JObject data = Data();
            var shop = AppRun.WebState()["Entities"];
            foreach (string table in new[] { "Groups", "Products", "ProductPrices", "ProductAmounts" })
                foreach (JObject row in data[table])
                {
                    Assert.NotNull(row["Synced"]);
                    Assert.Equal((int)row["SubiektId"], (int)shop[table][(string)row["ZenrilioId"]]["SubiektId"]);
                }
            Assert.Equal("Wiertarka udarowa 750 W", (string)shop["Products"][(string)data["Products"][0]["ZenrilioId"]]["Name"]);
        }

        /// <summary>
        /// Import: a shop order (the web stand-in's orders folder) becomes the connector's sales order with its customer
        /// and its product found by symbol, once only; the next export hands its document to the shop, so it is no longer
        /// pending.
        /// </summary>
        [Fact]
        public void ImportHandsTheShopsOrdersToTheConnector()
        {
            string dataDir = Environment.GetEnvironmentVariable("WebSync__DataDir") ?? Path.Combine(AppRun.Root, "stubs/WebSync/run/data");
            int orderId = 800000000 + (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond % 100000000);
            string email = $"jan.{orderId}@example.com", orderFile = Path.Combine(dataDir, "orders", $"nexo-import-{orderId}.json");
            try
            {
                using (IKernel kernel = Kernel())
                {
                    Export(kernel);
                    var order = JObject.FromObject(new
                    {
                        ZenrilioId = orderId, StoreOrderId = orderId % 100000, CreateDate = DateTime.Today, TotalPrice = 91.8m, DeliveryPrice = 12m,
                        OrderState = 1, CustomerId = orderId, IsUserRegistered = false,
                        Items = new[] { new { ProductId = 0, Name = "Młotek", Symbol = "MS500", Amount = 2m, NetPrice = 32.44m, GrossPrice = 39.90m, Vat = 23m, UnitType = "szt." } },
                        ShippingData = new { Name = "Jan", LastName = "Kowal", Email = email, Address = new { Street = "Polna", StreetNumber = "1", PostCode = "00-001", City = "Warszawa" } },
                        DocumentInfo = new { WarehouseId = (int)Data()["Warehouses"][0]["ZenrilioId"], StartingDocumentType = 1, Currency = "PLN", PaymentType = 3 },
                    });
                    File.WriteAllText(orderFile, new JArray(order).ToString());
                    var dataClient = kernel.Get<ISyncDataClient>();
                    var localDb = kernel.Get<ISyncBaseLocalDB>();
                    for (int run = 0; run < 2; run++)
                        kernel.Get<ISynchroImportService>().StandardSynchronization(dataClient.GetSyncSettings(localDb.GetLastSyncDate()).ChangedDataDto);

                    JObject data = Data();
                    var document = data["ErpDocuments"].Single(d => (int)d["OrderId"] == orderId);
                    Assert.Equal(2, (int)document["Items"].Single()["ProductId"]);
                    Assert.Equal(email, (string)data["Customers"].Single(c => (int)c["SubiektId"] == (int)document["CustomerId"])["Email"]);
                    Assert.Equal("Excecuted", (string)data["Documents"].Single(d => (int)d["ZenrilioId"] == orderId)["StartingDocStatus"]);

                    Export(kernel);
                    Assert.DoesNotContain(orderId, dataClient.GetSyncSettings(localDb.GetLastSyncDate()).ChangedDataDto.PendingOrders.Orders);
                }
            }
            finally
            {
                File.Delete(orderFile);
            }
        }

        /// <summary>A deployment without the connector file: resolving the connector's database object tells which file is missing.</summary>
        [Fact]
        public void AMissingConnectorFileIsReportedWithItsPath()
        {
            string connector = Path.Combine(Deployments, "Nexo 46.1.0.7042", "InsERT.Moria.Torrorex.Connector.dll");
            File.Delete(connector);
            using (IKernel kernel = Kernel())
                Assert.EndsWith("InsERT.Moria.Torrorex.Connector.dll' nie istnieje.", Assert.Throws<InvalidOperationException>(() => kernel.Get<ISyncBaseLocalDB>()).Message);
        }

        private static void Export(IKernel kernel)
        {
            var localDb = kernel.Get<ISyncBaseLocalDB>();
            Assert.True(kernel.Get<ISynchronizationService>().PrepareFirstRun());
            var settings = kernel.Get<ISyncDataClient>().GetSyncSettings(localDb.GetLastSyncDate()).SyncSettingsDto;
            localDb.SaveAndProcessSyncSettings(Mapper.Map<SyncSettingsDtoAPI>(settings));
            kernel.Get<ISynchroExportService>().StandardSynchronization(settings, new FailedSynchroObjects());
        }
    }
}
