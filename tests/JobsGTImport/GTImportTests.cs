/*
 * Runs the import job end to end on the kernel from GtProgram.Kernel. It first fills and exports
 * local data so the ERP warehouse gets its shop id, then writes order and newsletter JSON files
 * into the web service's data folder and runs the import twice. Results are read straight from the
 * ERP and tracking tables through Scalar. A further export must clear the order from the pending
 * list, and a card order with card payments switched off must end as a failed tracking row. The
 * finally block restores the card parameter and deletes the written files whatever the outcome.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using AutoMapper;
using Newtonsoft.Json.Linq;
using Ninject;
using Xunit;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.Services;
using Zenrilio.SyncCore.Common.WebSyncClient;
using Zenrilio.Tests.Part007App;

namespace Zenrilio.Tests.JobsGTImport
{
    // The GT import job (SynchroImportService → SyncBaseLocalConnector.ProcessOrders → DocGenerator over the GT host
    // stand-in stubs/Sfera) on the SQL Server and web shop stand-ins, with the kernel as the program builds it for GT
    // (JobsGT.GtProgram: start.sh's launch arguments, the connector in the folder the installer stand-in reports).
    public class GTImportTests
    {
        /// <summary>
        /// Also used by DocGeneratorTests when Flags reads the customer's address.
        /// </summary>
        internal const string ConnectionString = AppRun.Connection;

        internal static object Scalar(string sql, params object[] args)
        {
            using (var con = new SqlConnection(ConnectionString))
            {
                con.Open();
                var cmd = new SqlCommand(sql, con);
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
                var v = cmd.ExecuteScalar();
                return v is DBNull ? null : v;
            }
        }

        /// <summary>
        /// Builds one order as JSON. The id serves as both the order and customer id and, modulo
        /// 100000, as the shop order number. Items carry ProductId 0, so the import matches by
        /// symbol: KUBEK exists and GRAWER-X does not. The numbers add up to TotalPrice: 2 × 11.07
        /// = 22.14, plus 6.46, plus 12 delivery, gives 40.60. The mug's 11.07 against 12.30 before
        /// discount is a 1.23/12.30 = 10% discount, the ob_Rabat the line check expects.
        /// </summary>
        static JObject Order(int id, int warehouseId, int paymentType, string email) => JObject.FromObject(new
        {
            ZenrilioId = id, StoreOrderId = id % 100000, UserId = (int?)null, CreateDate = DateTime.Today, TotalPrice = 40.6m, DeliveryPrice = 12m, OrderState = 1,
            CustomerId = id, IsUserRegistered = true,
            Items = new object[]
            {
                new { ProductId = 0, Name = "Kubek ceramiczny", Symbol = "KUBEK", Amount = 2m, NetPrice = 9m, GrossPrice = 11.07m, Vat = 23m, UnitType = "szt.",
                      GrossPriceBeforeDiscount = 12.3m },
                new { ProductId = 0, Name = "Grawer", Symbol = "GRAWER-X", Amount = 1m, NetPrice = 5.00m, GrossPrice = 6.46m, Vat = 23m, UnitType = "szt." },
            },
            ShippingData = new { Name = "Anna", LastName = "Nowak", Email = email, PhoneNumber = "600100200",
                Address = new { Street = "Leśna", StreetNumber = "5", LocalNumber = "2", PostCode = "30-001", City = "Kraków" }, EmailIsSubscribedInNewsletter = false },
            InvoiceData = (object)null,
            DocumentInfo = new { WarehouseId = warehouseId, PriceLevelId = 0, StartingDocumentType = 2, StartingDocumentCategoryId = 0, Currency = "PLN",
                PaymentType = paymentType, Note = "Proszę o szybką wysyłkę", DeliveryWayName = "Kurier" },
        });

        // One order becomes a customer and a numbered sales order with its lines and payment, its newsletter consent
        // from the shop reaches that customer, a second run does not make it again, and the export hands the document to
        // the shop (the order is no longer pending). An order paid by card while card payments are off is marked failed.
        [Fact]
        public void ImportTurnsAShopOrderIntoAnErpCustomerAndDocument()
        {
            // Built as the program builds it for GT, with the launch arguments and the connector
            // folder reported by the installer.
            var kernel = JobsGT.GtProgram.Kernel();
            var localDb = kernel.Get<ISyncBaseLocalDB>();
            var dataClient = kernel.Get<ISyncDataClient>();
            var import = kernel.Get<ISynchroImportService>();
            var export = kernel.Get<ISynchroExportService>();
            // As at the program's start and its first loop: data filled, then exported (the shop's warehouse ids).
            localDb.Fillout();
            // Settings are saved before exporting, in the same order as the program's loop.
            var settings = dataClient.GetSyncSettings(localDb.GetLastSyncDate());
            localDb.SaveAndProcessSyncSettings(Mapper.Map<SyncSettingsDtoAPI>(settings.SyncSettingsDto));
            export.StandardSynchronization(settings.SyncSettingsDto, new FailedSynchroObjects());
            // The shop's id for ERP warehouse 1; the order must name it so the import can map it
            // back to the ERP warehouse.
            var shopWarehouse = Convert.ToInt32(Scalar("SELECT mt_MultiStoreId FROM fnx_MagazynSynch WHERE mt_SubiektId = 1"));

            // The WebSync__DataDir environment variable overrides the default data folder.
            var dataDir = Environment.GetEnvironmentVariable("WebSync__DataDir") ?? Path.Combine(AppRun.Root, "stubs/WebSync/run/data");
            // Takes the current UTC seconds modulo 100000000 and adds 700000000, so each run gets
            // a fresh id and e-mail within int range; the card order uses the next id.
            int orderId = 700000000 + (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond % 100000000), cardOrderId = orderId + 1;
            string email = $"anna.{orderId}@example.com", orderFile = Path.Combine(dataDir, "orders", $"gt-import-{orderId}.json");
            string cardOrderFile = Path.Combine(dataDir, "orders", $"gt-import-{cardOrderId}.json"), newsletterFile = Path.Combine(dataDir, "newsletter.json");
            File.WriteAllText(orderFile, new JArray(Order(orderId, shopWarehouse, 0, email)).ToString());
            // Lists this order's id and e-mail as subscribed, which the customer check below
            // expects as True.
            File.WriteAllText(newsletterFile, new JObject { ["Subscribed"] = new JArray(new JObject { ["ZenrilioId"] = orderId, ["Email"] = email }) }.ToString());
            try
            {
                // Each run must still see the order as pending, because import alone does not
                // clear it; the second run must not create a second document, as the count of one
                // below confirms.
                for (int run = 0; run < 2; run++)
                {
                    settings = dataClient.GetSyncSettings(localDb.GetLastSyncDate());
                    Assert.Contains(orderId, settings.ChangedDataDto.PendingOrders.Orders);
                    import.StandardSynchronization(settings.ChangedDataDto);
                }

                Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM dok__Dokument WHERE dok_TorrorexId = @p0", orderId)));
                int docId = Convert.ToInt32(Scalar("SELECT dok_Id FROM dok__Dokument WHERE dok_TorrorexId = @p0", orderId));
                int khId = Convert.ToInt32(Scalar("SELECT kh_Id FROM kh__Kontrahent WHERE kh_EMail = @p0", email));
                // The full number must be ZK, a sequence number and the current year.
                Assert.Matches(@"^ZK \d+/" + DateTime.Today.Year + "$", (string)Scalar("SELECT dok_NrPelny FROM dok__Dokument WHERE dok_Id = @p0", docId));
                Assert.Equal(khId, Convert.ToInt32(Scalar("SELECT dok_PlatnikId FROM dok__Dokument WHERE dok_Id = @p0", docId)));
                // 2 × 11.07 + 6.46 + 12.00 delivery; paid in cash.
                Assert.Equal(40.6m, Convert.ToDecimal(Scalar("SELECT dok_WartBrutto FROM dok__Dokument WHERE dok_Id = @p0", docId)));
                // Payment type 0 is cash, so the whole 40.60 lands in the cash amount.
                Assert.Equal(40.6m, Convert.ToDecimal(Scalar("SELECT dok_KwGotowka FROM dok__Dokument WHERE dok_Id = @p0", docId)));
                // The product found by its symbol with the shop's discount, the unknown one and the delivery as one-off services.
                Assert.Equal("1|Kubek ceramiczny|10.0000|22.1400;-|Grawer|0.0000|6.4600;-|Dostawa: Kurier|0.0000|12.0000", Scalar(
                    "SELECT string_agg(COALESCE(CAST(ob_TowId AS varchar), '-') || '|' || ob_Opis || '|' || CAST(ob_Rabat AS varchar) || '|' || CAST(ob_WartBrutto AS varchar), ';' ORDER BY ob_Lp) " +
                    "FROM dok_Pozycja WHERE ob_DokHanId = @p0", docId));
                // Joins the customer's main address (type 1); the case-insensitive compare absorbs
                // the casing of the bit cast to text.
                Assert.Equal("Nowak Anna|Leśna|600100200|True", (string)Scalar(
                    "SELECT a.adr_NazwaPelna || '|' || a.adr_Ulica || '|' || a.adr_Telefon || '|' || CAST(k.kh_ZgodaNewsletterTorrorex AS varchar) FROM kh__Kontrahent k " +
                    "JOIN adr__Ewid a ON a.adr_IdObiektu = k.kh_Id AND a.adr_TypAdresu = 1 WHERE k.kh_Id = @p0", khId), ignoreCase: true);
                // The tracking row in first state 1 must point at the created document.
                Assert.Equal(docId, Convert.ToInt32(Scalar("SELECT mt_FirstDocId FROM fnx_DocSynch WHERE mt_MultiStoreId = @p0 AND mt_FirstStateId = 1", orderId)));

                // An export hands the document to the shop, after which the order must drop out of
                // the pending list.
                settings = dataClient.GetSyncSettings(localDb.GetLastSyncDate());
                export.StandardSynchronization(settings.SyncSettingsDto, new FailedSynchroObjects());
                Assert.DoesNotContain(orderId, dataClient.GetSyncSettings(localDb.GetLastSyncDate()).ChangedDataDto.PendingOrders.Orders);

                // Payment type 4 with the ERP's card parameter switched off.
                File.WriteAllText(cardOrderFile, new JArray(Order(cardOrderId, shopWarehouse, 4, email)).ToString());
                Scalar("UPDATE su_Parametr SET su_KartaSpr = @p0", false);
                import.StandardSynchronization(dataClient.GetSyncSettings(localDb.GetLastSyncDate()).ChangedDataDto);
                // The refusal reason is stored on the tracking row in first state 2, and no
                // document is made.
                Assert.Equal("W Subiekcie wyłączony jest parametr płatności kartami",
                    Scalar("SELECT mt_Description FROM fnx_DocSynch WHERE mt_MultiStoreId = @p0 AND mt_FirstStateId = 2", cardOrderId));
                Assert.Null(Scalar("SELECT dok_Id FROM dok__Dokument WHERE dok_TorrorexId = @p0", cardOrderId));
            }
            finally
            {
                // Card payments are switched back on even when an assertion failed, so later tests
                // find the parameter as they expect.
                Scalar("UPDATE su_Parametr SET su_KartaSpr = @p0", true);
                File.Delete(orderFile);
                File.Delete(cardOrderFile);
                File.Delete(newsletterFile);
            }
        }
    }
}
