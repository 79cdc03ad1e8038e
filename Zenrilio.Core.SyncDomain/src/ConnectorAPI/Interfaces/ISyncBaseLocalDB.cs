/*
 * Contract between the synchronizer core and a connector's local database: ISyncBaseLocalDB plus a
 * chain of versioned interfaces, each extending the one before with more entity kinds. Most
 * entities get a triple: a Get...ToAddUpdate query and a Get...ToDelete query, both keyed on a
 * syncTime, and a Mark...Updated call taking IdPairAPI pairs with a syncTime. Beside the triples
 * sit status and settings calls and helpers that map shop ids to ERP ids and record documents made
 * for orders.
 */
using System;
using System.Collections.Generic;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;

namespace Zenrilio.ConnectorAPI.Interfaces
{
    /// <summary>
    /// A connector's local database: reads the ERP changes to send to the shop and marks what was sent. The core
    /// checks for the newer versions (_V2 and up) before it calls their members.
    /// </summary>
    public interface ISyncBaseLocalDB : IDisposable
    {
        /// <summary>
        /// Takes the connection settings; the other methods refuse to work before it has run.
        /// </summary>
        void Initialize(ServiceArgsDtoAPI serviceArgs);
        CompanyDtoAPI GetCompany();
        /// <summary>
        /// Nullable, so an implementation can report no date at all.
        /// </summary>
        DateTime? GetLastSyncDate();
        bool IsInConversionMode();
        /// <summary>
        /// Also accepts SyncSettingsDtoAPI_V2 instances, as they derive from the parameter type.
        /// </summary>
        void SaveAndProcessSyncSettings(SyncSettingsDtoAPI syncSettings);
        void ProcessWebsiteInfo(WebsiteInfoDtoAPI websiteInfo);
        void SaveWizardAddress(string address);
        void SetSynchroStatus(SynchronizationStateEnumAPI state);
        SynchronizationStateEnumAPI GetSynchroStatus();
        /// <summary>
        /// Fills the local synchronization tables from the ERP data.
        /// </summary>
        bool Fillout();
        /// <summary>
        /// Starts tracking ERP changes (after Fillout).
        /// </summary>
        bool ProcessTracking();
        /// <summary>
        /// Stops tracking and empties the local synchronization tables.
        /// </summary>
        bool ClearLocalDB();
        /// <summary>
        /// Takes warehouse ids as a list of ints, the same shape as
        /// SyncSettingsDtoAPI.ActiveWarehouses.
        /// </summary>
        void MarkChangedWarehouses(IList<int> warehousesId);
        void AddErrorLog(string message, Exception ex);

        /// <summary>
        /// Documents have only an add/update query and a mark call; unlike every other entity here
        /// they have no ...ToDelete query. Items may be DocumentDtoAPI_V2 or _V3 instances.
        /// </summary>
        IList<DocumentDtoAPI> GetDocumentsToAddUpdate(DateTime syncTime);
        /// <summary>
        /// Each IdPairAPI joins a SubiektId to a ZenrilioId that, unlike GenericDtoAPI.ZenrilioId,
        /// cannot be null: a row read with SubiektId 12 and no ZenrilioId would be reported as new
        /// IdPairAPI(12, 345) once shop id 345 exists.
        /// </summary>
        void MarkDocumentsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        /// <summary>
        /// Same pattern as documents, plus ...ToDelete, which returns bare int ids rather than
        /// DTOs.
        /// </summary>
        IList<FeatureDtoAPI> GetFeaturesToAddUpdate(DateTime syncTime);
        IList<int> GetFeaturesToDelete(DateTime syncTime);
        void MarkFeaturesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        IList<GroupDtoAPI> GetGroupsToAddUpdate(DateTime syncTime);
        IList<int> GetGroupsToDelete(DateTime syncTime);
        void MarkGroupsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        IList<DocumentCategoryDtoAPI> GetDocumentCategoriesToAddUpdate(DateTime syncTime);
        IList<int> GetDocumentCategoriesToDelete(DateTime syncTime);
        void MarkDocumentCategoriesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        IList<VATStakeDtoAPI> GetVATStakesToAddUpdate(DateTime syncTime);
        IList<int> GetVATStakesToDelete(DateTime syncTime);
        void MarkVATStakesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        IList<WarehouseDtoAPI> GetWarehousesToAddUpdate(DateTime syncTime);
        IList<int> GetWarehousesToDelete(DateTime syncTime);
        void MarkWarehousesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        IList<CurrencyDtoAPI> GetCurrencyToAddUpdate(DateTime syncTime);
        IList<int> GetCurrencyToDelete(DateTime syncTime);
        void MarkCurrencyUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        IList<PaymentMethodDtoAPI> GetPaymentMethodsToAddUpdate(DateTime syncTime);
        IList<int> GetPaymentMethodsToDelete(DateTime syncTime);
        void MarkPaymentMethodsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        IList<PriceLevelDtoAPI> GetPriceLevelsToAddUpdate(DateTime syncTime);
        IList<int> GetPriceLevelsToDelete(DateTime syncTime);
        void MarkPriceLevelsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        IList<CustomFieldDtoAPI> GetCustomFieldsToAddUpdate(DateTime syncTime);
        IList<int> GetCustomFieldsToDelete(DateTime syncTime);
        void MarkCustomFieldsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        IList<ProducerDtoAPI> GetProducersToAddUpdate(DateTime syncTime);
        IList<int> GetProducersToDelete(DateTime syncTime);
        void MarkProducersUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        /// <summary>
        /// Besides GetPicturesToAddUpdate, the only query here with paging parameters (page,
        /// packageSize, limit); returned items may be ProductDtoAPI_V2 or _V3 instances.
        /// </summary>
        IList<ProductDtoAPI> GetProductsToAddUpdate(DateTime syncTime, int page, int packageSize, int limit);
        IList<int> GetProductsToDelete(DateTime syncTime);
        void MarkProductsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        /// <summary>
        /// Amounts name product and warehouse by non-nullable shop ids, so they can only refer to
        /// ones that already have shop ids.
        /// </summary>
        IList<ProductAmountDtoAPI> GetProductAmountsToAddUpdate(DateTime syncTime);
        IList<int> GetProductAmountsToDelete(DateTime syncTime);
        void MarkProductAmountsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        IList<ProductFeatureDtoAPI> GetProductFeaturesToAddUpdate(DateTime syncTime);
        IList<int> GetProductFeaturesToDelete(DateTime syncTime);
        void MarkProductFeaturesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        /// <summary>
        /// Paged like products; amountOfProducts and amountOfPictures share names with the
        /// SyncSettingsDtoAPI properties.
        /// </summary>
        IList<ProductPictureDtoAPI> GetPicturesToAddUpdate(DateTime syncTime, int page, int packageSize, int amountOfProducts, int amountOfPictures);
        IList<int> GetPicturesToDelete(DateTime syncTime);
        void MarkPicturesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        IList<ProductPriceDtoAPI> GetProductPricesToAddUpdate(DateTime syncTime);
        IList<int> GetProductPricesToDelete(DateTime syncTime);
        void MarkProductPricesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);

        /// <summary>
        /// Used by the connector while it turns shop orders into ERP documents.
        /// </summary>
        bool VerifyPaymentTypeIsPossible(StartingDocumentTypeAPI startingDocType, PaymentTypeAPI paymentType, out string errorMessage);
        /// <summary>
        /// Parameters match DocumentDtoAPI's StartingDocId, StartingDocStatus, StartingDocKind and
        /// Description, keyed by orderId.
        /// </summary>
        void MarkDocuments(int orderId, int startingDocId, DocStatusAPI startingDocStatus, StartingDocumentTypeAPI startingDocType, string description);
        bool DocForOrderExists(int orderId);
        /// <summary>
        /// Each Translate method maps one shop id to one ERP id; inputs match
        /// OrderDocumentInfoDtoAPI's PriceLevelId, WarehouseId and StartingDocumentCategoryId.
        /// </summary>
        int TranslatePriceLevelZenrilioToSubiekt(int zenrilioId);
        int TranslateWarehouseZenrilioToSubiekt(int zenrilioId);
        int TranslateDocCategoryZenrilioToSubiekt(int zenrilioId);
        /// <summary>
        /// Takes int, while OrderDocumentInfoDtoAPI.StartingDocumentPaymentMethodId is int?, so a
        /// caller needs a value before calling.
        /// </summary>
        int TranslateDocumentPaymentMethodZenrilioToSubiekt(int zenrilioId);
        ICollection<OrderItemDtoAPI> TranslateItemsZenrilioToSubiekt(ICollection<OrderItemDtoAPI> items);
    }

    /// <summary>
    /// Deleted pictures and simple recovery.
    /// </summary>
    public interface ISyncBaseLocalDB_V2 : ISyncBaseLocalDB
    {
        /// <summary>
        /// Takes shop ids only (deletedPicsZenrilioIds), not IdPairAPI pairs like
        /// MarkPicturesUpdated.
        /// </summary>
        void MarkDeletedPictures(IList<int> deletedPicsZenrilioIds);
        bool SimpleRecovery();
    }

    /// <summary>
    /// Newsletter e-mails.
    /// </summary>
    public interface ISyncBaseLocalDB_V3 : ISyncBaseLocalDB_V2
    {
        /// <summary>
        /// Both e-mail queries return TrackingNewsletterDtoAPI, the type ISyncBaseLocalConnector_V2
        /// takes for its subscribe and unsubscribe calls.
        /// </summary>
        IList<TrackingNewsletterDtoAPI> GetSubscribedEmails(DateTime syncTime);
        IList<TrackingNewsletterDtoAPI> GetUnsubscribedEmails(DateTime syncTime);
        /// <summary>
        /// Keyed by e-mail strings rather than ids, unlike the Mark...Updated calls.
        /// </summary>
        void MarkChangedNewsletterEmails(IList<string> subscribedOrUnsubscribedEmails, DateTime syncTime);
        /// <summary>
        /// A second path keyed by shop ids: this returns them and
        /// MarkChangedNewsletterEmailsIdsByZenrilioId takes them.
        /// </summary>
        IList<int> GetChangedNewsletterEmailsZenrilioIds();
        void MarkChangedNewsletterEmailsIdsByZenrilioId(IList<int> changedNewsletterEmailsZenrilioIds);
    }

    /// <summary>
    /// Product dimensions.
    /// </summary>
    public interface ISyncBaseLocalDB_V4 : ISyncBaseLocalDB_V3
    {
        /// <summary>
        /// Returns rows with a UTC timestamp and nullable height, width and depth, the same three
        /// as ProductDtoAPI_V2.
        /// </summary>
        IList<TrackingProductDtoAPI> GetChangedDimensions();
        /// <summary>
        /// Takes one row per call, so a list from GetChangedDimensions needs one call per item.
        /// </summary>
        void UpdateChangedDimensions(TrackingProductDtoAPI changedDimensions);
    }

    /// <summary>
    /// Declares no members of its own; implementing it means implementing ISyncBaseLocalDB_V4.
    /// </summary>
    public interface ISyncBaseLocalDB_V5 : ISyncBaseLocalDB_V4
    {
    }

    /// <summary>
    /// Variant groups and feature keys.
    /// </summary>
    public interface ISyncBaseLocalDB_V6 : ISyncBaseLocalDB_V5
    {
        /// <summary>
        /// ProductDtoAPI_V3.ZenrilioProductVariantGroupId refers to these groups by shop id.
        /// </summary>
        IList<ProductVariantGroupDtoAPI> GetProductVariantGroupsToAddUpdate(DateTime syncTime);
        IList<int> GetProductVariantGroupsToDelete(DateTime syncTime);
        void MarkProductVariantGroupsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        IList<FeatureKeyDtoAPI> GetFeatureKeysToAddUpdate(DateTime syncTime);
        IList<int> GetFeatureKeysToDelete(DateTime syncTime);
        void MarkFeatureKeysUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        /// <summary>
        /// Link rows carry non-nullable shop ids of a feature and a feature key, so they can only
        /// name ones that already have shop ids.
        /// </summary>
        IList<FeatureKeyFeatureDtoAPI> GetFeatureKeyFeaturesToAddUpdate(DateTime syncTime);
        IList<int> GetFeatureKeyFeaturesToDelete(DateTime syncTime);
        void MarkFeatureKeyFeaturesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
    }

    /// <summary>
    /// Customers and promotions.
    /// </summary>
    public interface ISyncBaseLocalDB_V7 : ISyncBaseLocalDB_V6
    {
        /// <summary>
        /// Items may be CustomerDtoAPI_V2 or _V3, whose default discount and personal price level
        /// ids are nullable.
        /// </summary>
        IList<CustomerDtoAPI> GetCustomersToAddUpdate(DateTime syncTime);
        IList<int> GetCustomersToDelete(DateTime syncTime);
        void MarkCustomersUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        IList<PromotionDtoAPI> GetPromotionsToAddUpdate(DateTime syncTime);
        IList<int> GetPromotionsToDelete(DateTime syncTime);
        void MarkPromotionsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        /// <summary>
        /// Promotion links to price levels and products carry non-nullable shop ids on both sides.
        /// </summary>
        IList<PromotionPriceLevelDtoAPI> GetPromotionPriceLevelsToAddUpdate(DateTime syncTime);
        IList<int> GetPromotionPriceLevelsToDelete(DateTime syncTime);
        void MarkPromotionPriceLevelsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        IList<PromotionProductDtoAPI> GetPromotionProductsToAddUpdate(DateTime syncTime);
        IList<int> GetPromotionProductsToDelete(DateTime syncTime);
        void MarkPromotionProductsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
    }

    /// <summary>
    /// Discounts.
    /// </summary>
    public interface ISyncBaseLocalDB_V8 : ISyncBaseLocalDB_V7
    {
        /// <summary>
        /// CustomerDtoAPI_V2.ZenrilioDefaultDiscountId names one of these discounts or is null.
        /// </summary>
        IList<DiscountDtoAPI> GetDiscountsToAddUpdate(DateTime syncTime);
        IList<int> GetDiscountsToDelete(DateTime syncTime);
        void MarkDiscountsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
    }

    /// <summary>
    /// Product attributes for price comparison sites.
    /// </summary>
    public interface ISyncBaseLocalDB_V9 : ISyncBaseLocalDB_V8
    {
        IList<ProductAttributesOfPriceComparisonSitesDtoAPI> GetProductAttributesOfPriceComparisonSitesToAddUpdate(DateTime syncTime);
        IList<int> GetProductAttributesOfPriceComparisonSitesToDelete(DateTime syncTime);
        void MarkProductAttributesOfPriceComparisonSitesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
    }

    /// <summary>
    /// Measurement units.
    /// </summary>
    public interface ISyncBaseLocalDB_V10 : ISyncBaseLocalDB_V9
    {
        IList<MeasurementUnitDtoAPI> GetMeasurementUnitsToAddUpdate(DateTime syncTime);
        IList<int> GetMeasurementUnitsToDelete(DateTime syncTime);
        void MarkMeasurementUnitsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        /// <summary>
        /// Each row carries both ERP and shop ids of its product and unit.
        /// </summary>
        IList<ProductMeasurementUnitDtoAPI> GetProductMeasurementUnitsToAddUpdate(DateTime syncTime);
        IList<int> GetProductMeasurementUnitsToDelete(DateTime syncTime);
        void MarkProductMeasurementUnitsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
        /// <summary>
        /// Returns bool like Fillout, but covers only the measurement unit and product measurement
        /// unit data.
        /// </summary>
        bool MeasurementUnitsAndProductMeasurementUnitsFillout();
    }
}
