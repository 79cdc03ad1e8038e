// Stand-in for the Nexo connector's local database (ISyncBaseLocalDB up to _V10): reads the ERP records of
// NexoData.json for the export, keeps the synchronization's marks, settings and status in the same file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI.Interfaces;
using static NexoConnector.NexoData;

namespace NexoConnector
{
    /// <summary>
    /// Initialize has to run before anything else, since every member that goes through Data throws
    /// until it has opened the data file. Records move through a get-then-mark cycle: the
    /// Get…ToAddUpdate methods turn pending records into DTOs, the Get…ToDelete methods give the
    /// shop ids of deleted records, and the Mark… methods then store the shop's id and a Synced
    /// time. A record changed after the syncTime handed to Mark keeps no new Synced time, so it
    /// stays pending for the next run. Fillout, ClearLocalDB and SimpleRecovery clear these marks,
    /// so records are sent again. Each call reads the whole JSON file, and each change writes the
    /// whole file back.
    /// </summary>
    public class SyncBaseLocalDB : ISyncBaseLocalDB_V10
    {
        /// <summary>The tables whose records carry the synchronization's marks.</summary>
        static readonly string[] SyncTables = { "Documents", "Features", "Groups", "DocumentCategories", "VATStakes", "Warehouses",
            "Currency", "PaymentMethods", "PriceLevels", "CustomFields", "Producers", "Products", "ProductAmounts", "ProductFeatures",
            "Pictures", "ProductPrices", "ProductVariantGroups", "FeatureKeys", "FeatureKeyFeatures", "Customers", "Promotions",
            "PromotionPriceLevels", "PromotionProducts", "Discounts", "ProductAttributesOfPriceComparisonSites", "MeasurementUnits",
            "ProductMeasurementUnits", "Newsletter" };

        NexoData _data;
        NexoData Data => _data ?? throw new InvalidOperationException("Konektor nie został zainicjalizowany.");

        public void Initialize(ServiceArgsDtoAPI serviceArgs) { _data = NexoData.Open(serviceArgs); }
        public void Dispose() { }

        #region Generic table access

        IList<T> AddUpdate<T>(string table, Func<JObject, JObject, bool> filter = null) where T : class =>
            Data.Read(d => Table(d, table).OfType<JObject>().Where(r => Pending(r) && (filter == null || filter(d, r)))
                .Select(r => Dto<T>(d, r)).Where(x => x != null).ToList());

        IList<int> ToDelete(string table) =>
            Data.Read(d => Table(d, table).OfType<JObject>().Where(r => Flag(r["Deleted"]) && Int(r["ZenrilioId"]) != null)
                .Select(r => Int(r["ZenrilioId"]).Value).ToList());

        /// <summary>
        /// A pair for a deleted record ends it; otherwise the record (by ERP id, or by shop id when the ERP id is 0)
        /// takes the shop's id and counts as sent unless it changed after syncTime.
        /// </summary>
        void Mark(string table, IList<IdPairAPI> ids, DateTime syncTime) => Data.Write(d =>
        {
            var rows = Table(d, table);
            foreach (var id in ids)
            {
                var deleted = rows.OfType<JObject>().FirstOrDefault(r => Flag(r["Deleted"]) && Int(r["ZenrilioId"]) == id.ZenrilioId);
                if (deleted != null) { deleted.Remove(); continue; }
                var row = rows.OfType<JObject>().FirstOrDefault(r => !Flag(r["Deleted"]) &&
                    (id.SubiektId > 0 ? Int(r["SubiektId"]) == id.SubiektId : Int(r["ZenrilioId"]) == id.ZenrilioId));
                if (row == null) continue;
                row["ZenrilioId"] = id.ZenrilioId;
                if (!(Date(row["Modified"]) > syncTime)) row["Synced"] = DateTime.Now;
            }
        });

        /// <summary>Forgets what was sent: every record of the tables is to be sent again, deletions are dropped.</summary>
        static void ResetMarks(JObject d, params string[] tables)
        {
            foreach (var t in tables)
            {
                if (!(d[t] is JArray rows)) continue;
                if (t == "Documents") { rows.Clear(); continue; }
                foreach (var r in rows.OfType<JObject>().ToList())
                    if (Flag(r["Deleted"])) r.Remove(); else { r.Remove("ZenrilioId"); r.Remove("Synced"); }
            }
        }

        /// <summary>Records not deleted in ERP-id order, the first <paramref name="limit"/> of them.</summary>
        static IEnumerable<JObject> Limited(JObject d, string table, int limit) =>
            Table(d, table).OfType<JObject>().Where(r => !Flag(r["Deleted"])).OrderBy(r => Int(r["SubiektId"])).Take(limit);

        int Translate(string table, int zenrilioId) => Data.Read(d => Int(FindByZenrilioId(d, table, zenrilioId)?["SubiektId"]) ?? 0);

        #endregion

        #region Settings and status

        public CompanyDtoAPI GetCompany() => Data.Read(d => d["Company"]?.ToObject<CompanyDtoAPI>());
        public DateTime? GetLastSyncDate() => Data.Read(d => Date(d["SyncSettings"]?["LastSyncDate"]));
        public bool IsInConversionMode() => Data.Read(d => Flag(d["ConversionMode"]));

        /// <summary>Keeps the settings; warehouses known to the shop are active when the shop lists them.</summary>
        public void SaveAndProcessSyncSettings(SyncSettingsDtoAPI syncSettings) => Data.Write(d =>
        {
            d["SyncSettings"] = JObject.FromObject(syncSettings);
            foreach (var w in Table(d, "Warehouses").OfType<JObject>().Where(w => Int(w["ZenrilioId"]) != null))
                w["Active"] = syncSettings.ActiveWarehouses?.Contains(Int(w["ZenrilioId"]).Value) == true;
        });

        public void ProcessWebsiteInfo(WebsiteInfoDtoAPI websiteInfo) => Data.Write(d => d["NumberOfPendingOrders"] = websiteInfo.NumberOfPendingOrders);
        public void SaveWizardAddress(string address) => Data.Write(d => d["WizardAddress"] = address);
        public void SetSynchroStatus(SynchronizationStateEnumAPI state) => Data.Write(d => d["SynchroStatus"] = (int)state);
        public SynchronizationStateEnumAPI GetSynchroStatus() => Data.Read(d => (SynchronizationStateEnumAPI)(Int(d["SynchroStatus"]) ?? 0));

        public bool Fillout() => Data.Write(d =>
        {
            if (!Flag(d["Filled"])) ResetMarks(d, SyncTables);
            d["Filled"] = true;
            return true;
        });

        public bool ProcessTracking() => Data.Write(d => { d["Tracking"] = true; return true; });

        public bool ClearLocalDB() => Data.Write(d =>
        {
            ResetMarks(d, SyncTables);
            d["Filled"] = false;
            d["Tracking"] = false;
            d["SynchroStatus"] = 0;
            d.Remove("SyncSettings");
            d.Remove("WizardAddress");
            return true;
        });

        public bool SimpleRecovery() => Data.Write(d => { ResetMarks(d, SyncTables); d["Filled"] = true; return true; });

        /// <summary>The shop changed which warehouses are active: their stock is sent again.</summary>
        public void MarkChangedWarehouses(IList<int> warehousesId) => Data.Write(d =>
        {
            var warehouses = warehousesId.Select(id => Int(FindByZenrilioId(d, "Warehouses", id)?["SubiektId"])).ToList();
            foreach (var a in Table(d, "ProductAmounts").OfType<JObject>().Where(a => warehouses.Contains(Int(a["WarehouseId"]))))
                a.Remove("Synced");
        });

        public void AddErrorLog(string message, Exception ex) => Data.Write(d =>
            Table(d, "ErrorLog").Add(new JObject { ["Date"] = DateTime.Now, ["Message"] = message, ["Exception"] = ex?.ToString() }));

        #endregion

        #region Export: add, update, delete, mark

        public IList<DocumentDtoAPI> GetDocumentsToAddUpdate(DateTime syncTime) => AddUpdate<DocumentDtoAPI_V3>("Documents").ToList<DocumentDtoAPI>();
        public void MarkDocumentsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("Documents", zenrilioIds, syncTime);
        public IList<FeatureDtoAPI> GetFeaturesToAddUpdate(DateTime syncTime) => AddUpdate<FeatureDtoAPI>("Features");
        public IList<int> GetFeaturesToDelete(DateTime syncTime) => ToDelete("Features");
        public void MarkFeaturesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("Features", zenrilioIds, syncTime);
        public IList<GroupDtoAPI> GetGroupsToAddUpdate(DateTime syncTime) => AddUpdate<GroupDtoAPI>("Groups");
        public IList<int> GetGroupsToDelete(DateTime syncTime) => ToDelete("Groups");
        public void MarkGroupsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("Groups", zenrilioIds, syncTime);
        public IList<DocumentCategoryDtoAPI> GetDocumentCategoriesToAddUpdate(DateTime syncTime) => AddUpdate<DocumentCategoryDtoAPI>("DocumentCategories");
        public IList<int> GetDocumentCategoriesToDelete(DateTime syncTime) => ToDelete("DocumentCategories");
        public void MarkDocumentCategoriesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("DocumentCategories", zenrilioIds, syncTime);
        public IList<VATStakeDtoAPI> GetVATStakesToAddUpdate(DateTime syncTime) => AddUpdate<VATStakeDtoAPI>("VATStakes");
        public IList<int> GetVATStakesToDelete(DateTime syncTime) => ToDelete("VATStakes");
        public void MarkVATStakesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("VATStakes", zenrilioIds, syncTime);
        public IList<WarehouseDtoAPI> GetWarehousesToAddUpdate(DateTime syncTime) => AddUpdate<WarehouseDtoAPI>("Warehouses");
        public IList<int> GetWarehousesToDelete(DateTime syncTime) => ToDelete("Warehouses");
        public void MarkWarehousesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("Warehouses", zenrilioIds, syncTime);
        public IList<CurrencyDtoAPI> GetCurrencyToAddUpdate(DateTime syncTime) => AddUpdate<CurrencyDtoAPI>("Currency");
        public IList<int> GetCurrencyToDelete(DateTime syncTime) => ToDelete("Currency");
        public void MarkCurrencyUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("Currency", zenrilioIds, syncTime);
        public IList<PaymentMethodDtoAPI> GetPaymentMethodsToAddUpdate(DateTime syncTime) => AddUpdate<PaymentMethodDtoAPI>("PaymentMethods");
        public IList<int> GetPaymentMethodsToDelete(DateTime syncTime) => ToDelete("PaymentMethods");
        public void MarkPaymentMethodsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("PaymentMethods", zenrilioIds, syncTime);
        public IList<PriceLevelDtoAPI> GetPriceLevelsToAddUpdate(DateTime syncTime) => AddUpdate<PriceLevelDtoAPI_V2>("PriceLevels").ToList<PriceLevelDtoAPI>();
        public IList<int> GetPriceLevelsToDelete(DateTime syncTime) => ToDelete("PriceLevels");
        public void MarkPriceLevelsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("PriceLevels", zenrilioIds, syncTime);
        public IList<CustomFieldDtoAPI> GetCustomFieldsToAddUpdate(DateTime syncTime) => AddUpdate<CustomFieldDtoAPI>("CustomFields");
        public IList<int> GetCustomFieldsToDelete(DateTime syncTime) => ToDelete("CustomFields");
        public void MarkCustomFieldsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("CustomFields", zenrilioIds, syncTime);
        public IList<ProducerDtoAPI> GetProducersToAddUpdate(DateTime syncTime) => AddUpdate<ProducerDtoAPI>("Producers");
        public IList<int> GetProducersToDelete(DateTime syncTime) => ToDelete("Producers");
        public void MarkProducersUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("Producers", zenrilioIds, syncTime);

        /// <summary>Pending products among the first <paramref name="limit"/> ones, page by page.</summary>
        public IList<ProductDtoAPI> GetProductsToAddUpdate(DateTime syncTime, int page, int packageSize, int limit) => Data.Read(d =>
            Limited(d, "Products", limit).Where(Pending).Skip((page - 1) * packageSize).Take(packageSize)
                .Select(r => Dto<ProductDtoAPI_V3>(d, r)).Where(p => p != null).ToList<ProductDtoAPI>());
        public IList<int> GetProductsToDelete(DateTime syncTime) => ToDelete("Products");
        public void MarkProductsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("Products", zenrilioIds, syncTime);

        /// <summary>Stock in warehouses the shop has not switched off.</summary>
        public IList<ProductAmountDtoAPI> GetProductAmountsToAddUpdate(DateTime syncTime) =>
            AddUpdate<ProductAmountDtoAPI>("ProductAmounts", (d, r) => (bool?)Find(d, "Warehouses", Int(r["WarehouseId"]))?["Active"] != false);
        public IList<int> GetProductAmountsToDelete(DateTime syncTime) => ToDelete("ProductAmounts");
        public void MarkProductAmountsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("ProductAmounts", zenrilioIds, syncTime);
        public IList<ProductFeatureDtoAPI> GetProductFeaturesToAddUpdate(DateTime syncTime) => AddUpdate<ProductFeatureDtoAPI>("ProductFeatures");
        public IList<int> GetProductFeaturesToDelete(DateTime syncTime) => ToDelete("ProductFeatures");
        public void MarkProductFeaturesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("ProductFeatures", zenrilioIds, syncTime);

        /// <summary>
        /// Pending pictures of the first <paramref name="amountOfProducts"/> products, at most
        /// <paramref name="amountOfPictures"/> in all, page by page; "File" names the picture file in the data folder.
        /// </summary>
        public IList<ProductPictureDtoAPI> GetPicturesToAddUpdate(DateTime syncTime, int page, int packageSize, int amountOfProducts, int amountOfPictures) => Data.Read(d =>
        {
            var products = Limited(d, "Products", amountOfProducts).Select(r => Int(r["SubiektId"])).ToList();
            return Table(d, "Pictures").OfType<JObject>().Where(r => !Flag(r["Deleted"]) && products.Contains(Int(r["ProductId"])))
                .OrderBy(r => Int(r["SubiektId"])).Take(amountOfPictures).Where(Pending).Skip((page - 1) * packageSize).Take(packageSize)
                .Select(r =>
                {
                    var picture = Dto<ProductPictureDtoAPI>(d, r);
                    if (picture != null && r["File"] != null)
                    {
                        picture.Picture = File.ReadAllBytes(Path.Combine(Data.Folder, (string)r["File"]));
                        picture.FileName = picture.FileName ?? Path.GetFileName((string)r["File"]);
                    }
                    return picture;
                }).Where(p => p != null).ToList();
        });
        public IList<int> GetPicturesToDelete(DateTime syncTime) => ToDelete("Pictures");
        public void MarkPicturesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("Pictures", zenrilioIds, syncTime);
        public IList<ProductPriceDtoAPI> GetProductPricesToAddUpdate(DateTime syncTime) => AddUpdate<ProductPriceDtoAPI>("ProductPrices");
        public IList<int> GetProductPricesToDelete(DateTime syncTime) => ToDelete("ProductPrices");
        public void MarkProductPricesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("ProductPrices", zenrilioIds, syncTime);

        public IList<ProductVariantGroupDtoAPI> GetProductVariantGroupsToAddUpdate(DateTime syncTime) => AddUpdate<ProductVariantGroupDtoAPI>("ProductVariantGroups");
        public IList<int> GetProductVariantGroupsToDelete(DateTime syncTime) => ToDelete("ProductVariantGroups");
        public void MarkProductVariantGroupsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("ProductVariantGroups", zenrilioIds, syncTime);
        public IList<FeatureKeyDtoAPI> GetFeatureKeysToAddUpdate(DateTime syncTime) => AddUpdate<FeatureKeyDtoAPI>("FeatureKeys");
        public IList<int> GetFeatureKeysToDelete(DateTime syncTime) => ToDelete("FeatureKeys");
        public void MarkFeatureKeysUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("FeatureKeys", zenrilioIds, syncTime);
        public IList<FeatureKeyFeatureDtoAPI> GetFeatureKeyFeaturesToAddUpdate(DateTime syncTime) => AddUpdate<FeatureKeyFeatureDtoAPI>("FeatureKeyFeatures");
        public IList<int> GetFeatureKeyFeaturesToDelete(DateTime syncTime) => ToDelete("FeatureKeyFeatures");
        public void MarkFeatureKeyFeaturesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("FeatureKeyFeatures", zenrilioIds, syncTime);
        public IList<CustomerDtoAPI> GetCustomersToAddUpdate(DateTime syncTime) => AddUpdate<CustomerDtoAPI_V3>("Customers").ToList<CustomerDtoAPI>();
        public IList<int> GetCustomersToDelete(DateTime syncTime) => ToDelete("Customers");
        public void MarkCustomersUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("Customers", zenrilioIds, syncTime);
        public IList<PromotionDtoAPI> GetPromotionsToAddUpdate(DateTime syncTime) => AddUpdate<PromotionDtoAPI>("Promotions");
        public IList<int> GetPromotionsToDelete(DateTime syncTime) => ToDelete("Promotions");
        public void MarkPromotionsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("Promotions", zenrilioIds, syncTime);
        public IList<PromotionPriceLevelDtoAPI> GetPromotionPriceLevelsToAddUpdate(DateTime syncTime) => AddUpdate<PromotionPriceLevelDtoAPI>("PromotionPriceLevels");
        public IList<int> GetPromotionPriceLevelsToDelete(DateTime syncTime) => ToDelete("PromotionPriceLevels");
        public void MarkPromotionPriceLevelsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("PromotionPriceLevels", zenrilioIds, syncTime);
        public IList<PromotionProductDtoAPI> GetPromotionProductsToAddUpdate(DateTime syncTime) => AddUpdate<PromotionProductDtoAPI>("PromotionProducts");
        public IList<int> GetPromotionProductsToDelete(DateTime syncTime) => ToDelete("PromotionProducts");
        public void MarkPromotionProductsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("PromotionProducts", zenrilioIds, syncTime);
        public IList<DiscountDtoAPI> GetDiscountsToAddUpdate(DateTime syncTime) => AddUpdate<DiscountDtoAPI>("Discounts");
        public IList<int> GetDiscountsToDelete(DateTime syncTime) => ToDelete("Discounts");
        public void MarkDiscountsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("Discounts", zenrilioIds, syncTime);
        public IList<ProductAttributesOfPriceComparisonSitesDtoAPI> GetProductAttributesOfPriceComparisonSitesToAddUpdate(DateTime syncTime) => AddUpdate<ProductAttributesOfPriceComparisonSitesDtoAPI>("ProductAttributesOfPriceComparisonSites");
        public IList<int> GetProductAttributesOfPriceComparisonSitesToDelete(DateTime syncTime) => ToDelete("ProductAttributesOfPriceComparisonSites");
        public void MarkProductAttributesOfPriceComparisonSitesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("ProductAttributesOfPriceComparisonSites", zenrilioIds, syncTime);
        public IList<MeasurementUnitDtoAPI> GetMeasurementUnitsToAddUpdate(DateTime syncTime) => AddUpdate<MeasurementUnitDtoAPI>("MeasurementUnits");
        public IList<int> GetMeasurementUnitsToDelete(DateTime syncTime) => ToDelete("MeasurementUnits");
        public void MarkMeasurementUnitsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("MeasurementUnits", zenrilioIds, syncTime);
        public IList<ProductMeasurementUnitDtoAPI> GetProductMeasurementUnitsToAddUpdate(DateTime syncTime) => AddUpdate<ProductMeasurementUnitDtoAPI>("ProductMeasurementUnits");
        public IList<int> GetProductMeasurementUnitsToDelete(DateTime syncTime) => ToDelete("ProductMeasurementUnits");
        public void MarkProductMeasurementUnitsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime) => Mark("ProductMeasurementUnits", zenrilioIds, syncTime);
        public bool MeasurementUnitsAndProductMeasurementUnitsFillout() => Data.Write(d => { ResetMarks(d, "MeasurementUnits", "ProductMeasurementUnits"); return true; });

        #endregion

        #region Pictures deleted in the shop, newsletter, dimensions

        /// <summary>Pictures the shop dropped are sent again when the limits allow.</summary>
        public void MarkDeletedPictures(IList<int> deletedPicsZenrilioIds) => Data.Write(d =>
        {
            foreach (var id in deletedPicsZenrilioIds)
            {
                var picture = FindByZenrilioId(d, "Pictures", id);
                picture?.Remove("ZenrilioId");
                picture?.Remove("Synced");
            }
        });

        public IList<TrackingNewsletterDtoAPI> GetSubscribedEmails(DateTime syncTime) => Emails(true);
        public IList<TrackingNewsletterDtoAPI> GetUnsubscribedEmails(DateTime syncTime) => Emails(false);

        /// <summary>Newsletter records ("Email", "Subscribed") changed in the ERP and not sent yet.</summary>
        IList<TrackingNewsletterDtoAPI> Emails(bool subscribed) => Data.Read(d => Table(d, "Newsletter").OfType<JObject>()
            .Where(r => Pending(r) && Flag(r["Subscribed"]) == subscribed)
            .Select(r => new TrackingNewsletterDtoAPI { Email = (string)r["Email"], ZenrilioId = Int(r["ShopChangeId"]) ?? 0 }).ToList());

        public void MarkChangedNewsletterEmails(IList<string> subscribedOrUnsubscribedEmails, DateTime syncTime) => Data.Write(d =>
        {
            foreach (var r in Table(d, "Newsletter").OfType<JObject>().Where(r => subscribedOrUnsubscribedEmails.Contains((string)r["Email"], StringComparer.OrdinalIgnoreCase)))
                if (!(Date(r["Modified"]) > syncTime)) r["Synced"] = DateTime.Now;
        });

        /// <summary>The shop's newsletter changes the connector took in ("ShopChangeId") and the shop has not been told of.</summary>
        public IList<int> GetChangedNewsletterEmailsZenrilioIds() => Data.Read(d =>
            Table(d, "Newsletter").OfType<JObject>().Select(r => Int(r["ShopChangeId"])).Where(id => id != null).Select(id => id.Value).ToList());

        public void MarkChangedNewsletterEmailsIdsByZenrilioId(IList<int> changedNewsletterEmailsZenrilioIds) => Data.Write(d =>
        {
            foreach (var r in Table(d, "Newsletter").OfType<JObject>().Where(r => changedNewsletterEmailsZenrilioIds.Contains(Int(r["ShopChangeId"]) ?? 0)))
                r.Remove("ShopChangeId");
        });

        /// <summary>Dimensions of products in the shop changed in the ERP since they were sent.</summary>
        public IList<TrackingProductDtoAPI> GetChangedDimensions() => Data.Read(d => Table(d, "Products").OfType<JObject>()
            .Where(r => Pending(r) && Int(r["ZenrilioId"]) != null && (r["Height"] != null || r["Width"] != null || r["Depth"] != null))
            .Select(r => new TrackingProductDtoAPI
            {
                ZenrilioProductId = Int(r["ZenrilioId"]).Value,
                TimestampUTC = (Date(r["Modified"]) ?? DateTime.Now).ToUniversalTime(),
                Height = (decimal?)r["Height"], Width = (decimal?)r["Width"], Depth = (decimal?)r["Depth"]
            }).ToList());

        public void UpdateChangedDimensions(TrackingProductDtoAPI changedDimensions) => Data.Write(d =>
        {
            var product = FindByZenrilioId(d, "Products", changedDimensions.ZenrilioProductId);
            if (product == null) return;
            product["Height"] = changedDimensions.Height;
            product["Width"] = changedDimensions.Width;
            product["Depth"] = changedDimensions.Depth;
            product["Modified"] = DateTime.Now;
        });

        #endregion

        #region Used by the connector while it turns orders into ERP documents

        /// <summary>"DisabledPaymentTypes" in the data file lists the payment types the ERP is set to refuse.</summary>
        public bool VerifyPaymentTypeIsPossible(StartingDocumentTypeAPI startingDocType, PaymentTypeAPI paymentType, out string errorMessage)
        {
            errorMessage = "Forma płatności " + paymentType + " jest wyłączona w ustawieniach programu";
            return !Data.Read(d => Table(d, "DisabledPaymentTypes").Any(t => (string)t == paymentType.ToString()));
        }

        /// <summary>The document record the shop is told of: the order's ERP document, its number, status and message.</summary>
        public void MarkDocuments(int orderId, int startingDocId, DocStatusAPI startingDocStatus, StartingDocumentTypeAPI startingDocType, string description) => Data.Write(d =>
        {
            var documents = Table(d, "Documents");
            var r = documents.OfType<JObject>().FirstOrDefault(x => Int(x["ZenrilioId"]) == orderId);
            if (r == null) documents.Add(r = new JObject { ["ZenrilioId"] = orderId });
            var erpDocument = Table(d, "ErpDocuments").OfType<JObject>().FirstOrDefault(x => Int(x["Id"]) == startingDocId);
            r["SubiektId"] = startingDocId;
            r["StartingDocId"] = startingDocId;
            r["StartingDocKind"] = startingDocType.ToString();
            r["StartingDocStatus"] = startingDocStatus.ToString();
            r["StartingDocNumber"] = erpDocument?["Number"];
            r["OrderStatus"] = erpDocument?["OrderStatus"];
            r["Description"] = description;
            r["Modified"] = DateTime.Now;
        });

        public bool DocForOrderExists(int orderId) => Data.Read(d => Table(d, "ErpDocuments").OfType<JObject>().Any(x => Int(x["OrderId"]) == orderId));
        public int TranslatePriceLevelZenrilioToSubiekt(int zenrilioId) => Translate("PriceLevels", zenrilioId);
        public int TranslateWarehouseZenrilioToSubiekt(int zenrilioId) => Translate("Warehouses", zenrilioId);
        public int TranslateDocCategoryZenrilioToSubiekt(int zenrilioId) => Translate("DocumentCategories", zenrilioId);
        public int TranslateDocumentPaymentMethodZenrilioToSubiekt(int zenrilioId) => Translate("PaymentMethods", zenrilioId);

        /// <summary>Each item's product by shop id, else by symbol, else by name; -1 when the ERP has none.</summary>
        public ICollection<OrderItemDtoAPI> TranslateItemsZenrilioToSubiekt(ICollection<OrderItemDtoAPI> items) => Data.Read(d =>
        {
            var products = Table(d, "Products").OfType<JObject>().Where(r => !Flag(r["Deleted"])).ToList();
            foreach (var item in items)
            {
                var product = products.FirstOrDefault(r => Int(r["ZenrilioId"]) == item.ProductId)
                    ?? products.FirstOrDefault(r => item.Symbol != null && (string)r["Symbol"] == item.Symbol)
                    ?? products.FirstOrDefault(r => item.Name != null && (string)r["Name"] == item.Name);
                item.ProductId = Int(product?["SubiektId"]) ?? -1;
            }
            return items;
        });

        #endregion
    }
}
