/*
 * Declares the calls that push synchronized entities to the shop and remove them. Add/update
 * methods take a batch of domain DTOs and return a list of SyncEntityResultDto. The exceptions are
 * AddUpdateProductPictures, which returns picture URL records, and the newsletter methods, which
 * return e-mail strings. Delete methods take integer ids. Regions group later additions by version
 * label, and every method in the V2 and later regions returns IList rather than List.
 * StartSimpleRecovery, DeleteWebsite and MarkSimpleRecoveryDone match ISynchroExportService's
 * methods of the same names in parameters and results.
 */
using Zenrilio.Core.SyncDomain.DTO;
using System.Collections.Generic;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{
    /// <summary>
    /// Wysokopoziomowa abstrakcja nad synchronizacją danych - pozwala ona na operacje dodawania/usuwania danych ze sklepu
    /// </summary>
    public interface ISyncHighLevelClient
    {
        /// <summary>
        /// Wywołanie akcji ajaxowej formularza rejestracji
        /// </summary>
        string SendWizardData(WizardRequiredDataDto wizardData);

        /// <summary>
        /// Wywołanie akcji ajaxowej formularza ponownej rejestracji (nowy bądź podłączanie się do istniejącego sklepu)
        /// </summary>
        string SendWizardUpgradeData(WizardRequiredDataDto wizardData);


        bool StartSimpleRecovery(AdminCredentialsDto credentials);

        bool DeleteWebsite(AdminCredentialsDto credentials);

        void MarkSimpleRecoveryDone();

        #region Documents

        /// <summary>
        /// Documents are the only entity here with an add/update method but no Delete counterpart.
        /// </summary>
        List<SyncEntityResultDto> AddUpdateDocuments(IList<DocumentDto> items);

        #endregion

        #region Wizard

        /// <summary>
        /// Every entity in this region has a matching Delete method further down that takes ids.
        /// </summary>
        List<SyncEntityResultDto> AddUpdateFeatures(IList<FeatureDto> items);

        List<SyncEntityResultDto> AddUpdateGroups(IList<GroupDto> items);

        List<SyncEntityResultDto> AddUpdateDocumentCategories(IList<DocumentCategoryDto> toAddUpdate);

        List<SyncEntityResultDto> AddUpdateVATStakes(IList<VATStakeDto> items);

        List<SyncEntityResultDto> AddUpdateWarehouses(IList<WarehouseDto> items);

        List<SyncEntityResultDto> AddUpdateCurrency(IList<CurrencyDto> items);

        List<SyncEntityResultDto> AddUpdatePaymentMethods(IList<PaymentMethodDto> items);

        /// <summary>
        /// PriceLevelDtoConverter produces the PriceLevelDto items this method takes, with Status
        /// set to Active for sources older than V2.
        /// </summary>
        List<SyncEntityResultDto> AddUpdatePriceLevels(IList<PriceLevelDto> items);

        List<SyncEntityResultDto> AddUpdateCustomFields(IList<CustomFieldDto> items);

        #endregion

        List<SyncEntityResultDto> AddUpdateProducers(IList<ProducerDto> items);

        /// <summary>
        /// ProductDtoConverter produces the ProductDto items this method takes, including
        /// dimensions from V2 sources and the variant group id from V3 sources.
        /// </summary>
        List<SyncEntityResultDto> AddUpdateProducts(IList<ProductDto> items);

        List<SyncEntityResultDto> AddUpdateProductAmounts(IList<ProductAmountDto> items);

        /// <summary>
        /// ProductFeatureDtoConverter produces these items, filling ZenrilioFeatureKeyId only from
        /// V2 sources.
        /// </summary>
        List<SyncEntityResultDto> AddUpdateProductFeatures(IList<ProductFeatureDto> items);

        /// <summary>
        /// Dodaje jedno lub więcej zdjęć produktu
        /// </summary>
        List<ProductPictureUrlDto> AddUpdateProductPictures(IList<ProductPictureInfoDto> items);

        List<SyncEntityResultDto> AddUpdateProductPrices(IList<ProductPriceDto> items);

        /// <summary>
        /// Each Delete method takes Zenrilio ids of the entities to remove on the shop side.
        /// </summary>
        List<SyncEntityResultDto> DeleteFeatures(IList<int> fids);

        /// <summary>
        /// The parameter is named fids here and zenrilioIds in the later regions, but both are
        /// lists of int ids.
        /// </summary>
        List<SyncEntityResultDto> DeleteGroups(IList<int> fids);

        List<SyncEntityResultDto> DeleteDocumentCategories(IList<int> fids);

        List<SyncEntityResultDto> DeleteVATStakes(IList<int> fids);

        List<SyncEntityResultDto> DeleteWarehouses(IList<int> fids);

        List<SyncEntityResultDto> DeleteCurrency(IList<int> fids);

        List<SyncEntityResultDto> DeletePaymentMethods(IList<int> fids);

        List<SyncEntityResultDto> DeletePriceLevels(IList<int> fids);

        List<SyncEntityResultDto> DeleteCustomFields(IList<int> fids);

        List<SyncEntityResultDto> DeleteProducers(IList<int> fids);

        List<SyncEntityResultDto> DeleteProducts(IList<int> fids);

        List<SyncEntityResultDto> DeleteProductAmounts(IList<int> fids);

        List<SyncEntityResultDto> DeleteProductFeatures(IList<int> fids);

        /// <summary>
        /// The picture add method above takes ProductPictureInfoDto, not the ProductPictureDto that
        /// ProductPictureConverterResize produces.
        /// </summary>
        List<SyncEntityResultDto> DeleteProductPictures(IList<int> fids);

        List<SyncEntityResultDto> DeleteProductPrices(IList<int> fids);

        /// <summary>
        /// Subskrybowanie newslettera dla wskazanych adresów e-mail lub
        /// zarejestrowanych użytkowników
        /// </summary>
        /// <param name="emailsToSubscribe">Lista informacji o adresach do zasubskrybowania</param>
        /// <returns>Lista adresów e-mail, które zostały zasubskrybowane.
        /// Elementy listy, które nie figuurją na liście zasubskrybowanych,
        /// wystąpiły błędy</returns>
        IList<string> SubscribeEmails(IList<TrackingNewsletterDto> emailsToSubscribe);

        /// <summary>
        /// Anulowanie subskrypcji newslettera dla adresów e-mail lub zarejestrowanych użytkowników
        /// </summary>
        /// <param name="emailsToUnsubscribe">Lista informacji o adresach e-mail, dla których należy
        /// anulować subskrypcję</param>
        /// <returns>Lista informacji o adresach e-mail, dla których anulowano subskrypcję</returns>
        IList<string> UnsubscribeEmails(IList<TrackingNewsletterDto> emailsToUnsubscribe);

        #region V2

        /// <summary>
        /// V2 adds variant groups, feature keys and feature key features, each paired with a Delete
        /// method that takes ids.
        /// </summary>
        IList<SyncEntityResultDto> AddUpdateProductVariantGroups(IList<ProductVariantGroupDto> items);

        IList<SyncEntityResultDto> AddUpdateFeatureKeys(IList<FeatureKeyDto> items);

        IList<SyncEntityResultDto> AddUpdateFeatureKeyFeatures(IList<FeatureKeyFeatureDto> items);

        IList<SyncEntityResultDto> DeleteFeatureKeys(IList<int> zenrilioIds);

        IList<SyncEntityResultDto> DeleteProductVariantGroups(IList<int> zenrilioIds);

        IList<SyncEntityResultDto> DeleteFeatureKeyFeatures(IList<int> zenrilioIds);

        #endregion

        #region V3

        /// <summary>
        /// V3 covers three promotion kinds: promotions, promotion price levels and promotion
        /// products, each with add/update and delete. AddUpdatePromotionProduct has a singular name
        /// but still takes a list.
        /// </summary>
        IList<SyncEntityResultDto> AddUpdatePromotions(IList<PromotionDto> items);

        IList<SyncEntityResultDto> AddUpdatePromotionPriceLevels(IList<PromotionPriceLevelDto> items);

        IList<SyncEntityResultDto> AddUpdatePromotionProduct(IList<PromotionProductDto> items);

        IList<SyncEntityResultDto> DeletePromotions(IList<int> zenrilioIds);

        IList<SyncEntityResultDto> DeletePromotionPriceLevels(IList<int> zenrilioIds);

        IList<SyncEntityResultDto> DeletePromotionProducts(IList<int> zenrilioIds);

        /// <summary>
        /// Takes no data and returns nothing. It is the only V3 call that is neither an add/update
        /// nor a delete.
        /// </summary>
        void RequestCalculatePromotions();

        #endregion

        #region V4

        IList<SyncEntityResultDto> AddUpdateCustomers(IList<CustomerDto> customers);

        IList<SyncEntityResultDto> DeleteCustomers(IList<int> zenrilioIds);

        #endregion

        #region V8

        /// <summary>
        /// V8 discounts follow the same add/update and delete-by-id pairing.
        /// IDirectAPI.MarkDiscountsUpdated is a separate call that takes id pairs and a sync time.
        /// </summary>
        IList<SyncEntityResultDto> AddUpdateDiscounts(IList<DiscountDto> discounts);

        IList<SyncEntityResultDto> DeleteDiscounts(IList<int> zenrilioIds);

        #endregion

        #region V10

        /// <summary>
        /// V10 and V11 keep the same pattern, with results returned as SyncEntityResultDto lists.
        /// </summary>
        IList<SyncEntityResultDto> AddUpdateProductAttributesOfPriceComparisonSites(IList<ProductAttributesOfPriceComparisonSitesDto> productsAttributesOfPriceComparisionSites);

        IList<SyncEntityResultDto> DeleteProductAttributesOfPriceComparisonSites(IList<int> zenrilioIds);

        #endregion

        #region V11

        IList<SyncEntityResultDto> AddUpdateMeasurementUnits(IList<MeasurementUnitDto> items);

        IList<SyncEntityResultDto> DeleteMeasurementUnits(IList<int> zenrilioIds);

        /// <summary>
        /// Product measurement units are sent separately from the measurement units themselves, and
        /// each has its own delete by id.
        /// </summary>
        IList<SyncEntityResultDto> AddUpdateProductMeasurementUnits(IList<ProductMeasurementUnitDto> items);

        IList<SyncEntityResultDto> DeleteProductMeasurementUnits(IList<int> zenrilioIds);

        #endregion
    }
}
