/*
 * Pushes data from a local desktop database to a remote sync service through a high-level client
 * and, for attaching to an existing website, a public client. StandardSynchronization runs the
 * full export. Each entity kind goes through the generic AddUpdate or Delete helper, or through
 * the paged AddUpdateProducts and AddUpdateProductPictures loops. Every step reads the rows
 * changed since a timestamp, sends them to the service and marks the accepted ones in the local
 * database with the ids the service returns. One FailedSynchroObjects instance from the caller is
 * shared by all steps of a run, so an entity rejected once is skipped in later steps under the
 * same type key. Progress goes through one private event whose handlers are registered from
 * outside; steps switch it to marquee mode while the total is unknown and set it back to zero at
 * the end.
 */
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.Core.Infrastructure;
using Zenrilio.Core.Infrastructure.ExtensionMethods;
using Zenrilio.Core.Infrastructure.ClientVersion;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.Core.SyncDomain.Enums;
using Zenrilio.Core.SyncDomain.ImageProcessing;
using Zenrilio.SyncCore.Common.Exceptions;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.WebSyncClient;
using log4net;
using Microsoft.WindowsAzure.Storage.Blob;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using AutoMapper;
using ProgressChangedEventArgs = Zenrilio.SyncCore.Common.Interfaces.ProgressChangedEventArgs;
using CoreDto = Zenrilio.Core.SyncDomain.DTO;
using ProductDto = Zenrilio.Core.SyncDomain.DTO.ProductDto;

namespace Zenrilio.SyncCore.Common.Services
{
    /// <summary>
    /// Klasa zawiera metody synchronizujące do Smart!Sklep
    /// </summary>
    public class SynchroExportService : ISynchroExportService
    {
        /// <summary>
        /// Logger
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(SynchroExportService));
        /// <summary>
        /// Klient publiczny do synchronizacji
        /// </summary>
        private readonly ISyncPublicClient _publicClient;

        /// <summary>
        /// Client behind nearly every service call in this class: each add, update and delete
        /// package, the wizard data, recovery, website deletion, promotion recalculation and
        /// newsletter changes. Only AttachToExistingWebsite uses _publicClient instead.
        /// </summary>
        private readonly ISyncHighLevelClient _highLevelClient;

        /// <summary>
        /// Lokator wczytania lokalnej bazy
        /// </summary>
        private readonly Func<ISyncBaseLocalDB> _baseLocalDBLocator;

        /// <summary>
        /// Used only as the mark callback for discounts in StandardSynchronization when the client
        /// type and version match the check there. The discount rows are still read from the local
        /// database and sent through _highLevelClient.
        /// </summary>
        private readonly GT.IDirectAPI _directAPI;
        /// <summary>
        /// Supplies the desktop application version and client type. StandardSynchronization reads
        /// them once per run to choose how discounts are marked and whether promotions are sent and
        /// deleted at all.
        /// </summary>
        private readonly IProductDBApi _productDBApi;
        /// <summary>
        /// Provides the launch arguments whose connection string is handed to _productDBApi for the
        /// version lookup.
        /// </summary>
        private readonly IApplicationData _applicationData;

        /// <summary>
        /// Serwis ustawień aplikacji synchronizującej
        /// </summary>
        private readonly ISyncAppSettingsService _syncAppSettingsService;

        /// <summary>
        /// Event zgłaszający zmianę stanu procesu
        /// </summary>
        private event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Only stores the dependencies and checks none of them for null, so a missing one shows up
        /// only when a method first uses it. The local database is not opened here: each public
        /// operation calls the locator at its start and works with the instance it gets at that
        /// moment.
        /// </summary>
        public SynchroExportService(Func<ISyncBaseLocalDB> baseLocalDBLocator, ISyncPublicClient publicClient, ISyncHighLevelClient syncHighLevelClient, IProductDBApi productDBApi, IApplicationData applicationData, ISyncAppSettingsService syncAppSettingsService, GT.IDirectAPI directAPI)
        {
            _publicClient = publicClient;
            _highLevelClient = syncHighLevelClient;
            _baseLocalDBLocator = baseLocalDBLocator;
            _productDBApi = productDBApi;
            _applicationData = applicationData;
            _syncAppSettingsService = syncAppSettingsService;
            _directAPI = directAPI;
        }


        /// <summary>
        /// Wysyła dane firmy potrzebne do przejścia krateora
        /// </summary>
        public void SendWizardRegistrationData()
        {
            // The locator result is used without a null check, so a null instance makes the first
            // GetCompany call below throw NullReferenceException before anything is sent.
            var localDB = _baseLocalDBLocator();

            // Logged at Warn level, like the start and end lines of the standard export, so the
            // message still appears when the logger threshold hides Info.
            Log.Warn("Wysyłanie danych niezbędnych do przejścia kreatora");

            // One timestamp for every Get...ToAddUpdate call below, so all parts of the wizard
            // data are read against the same moment. Nothing is marked as updated afterwards, so
            // the same rows are still pending for the standard export.
            var dtNow = DateTime.Now;

            // A missing company aborts the send. All other parts are optional.
            if (localDB.GetCompany() == null)
            {
                throw new InvalidWizardDataException("Nie powiodło się pobranie danych firmy do kreatora.");
            }
            
            // The company is read a second time from the local database and mapped with AutoMapper
            // to the core DTO. The null check below is the second of the two conditions that abort
            // the send.
            var companyDto = Mapper.Map<CoreDto.CompanyDto>(localDB.GetCompany());
            if (companyDto == null)
            {
                throw new InvalidWizardDataException("Nie powiodło się przygotowanie danych firmy do kreatora.");
            }
            
            // Only the first custom field record is sent.
            var customField = localDB.GetCustomFieldsToAddUpdate(dtNow).FirstOrDefault();
            // For an empty list FirstOrDefault gives null. The null is only logged, and the send
            // continues with a null CustomFields value.
            if (customField == null)
            {
                Log.Info("Nie powiodło się pobranie pól własnych do kreatora lub brak pól.");
            }
            // AutoMapper maps a null source object to null by default, so an empty custom field
            // list usually logs both messages and leaves CustomFields null in the request.
            var customFieldDto = Mapper.Map<CoreDto.CustomFieldDto>(customField);
            if (customFieldDto == null)
            {
                Log.Info("Nie powiodło się przygotowanie pól własnych do kreatora lub brak pól.");
            }
            
            // From here on the checks only log. A null or empty list is still mapped and sent. By
            // default AutoMapper turns a null source list into an empty list, so the checks after
            // mapping mostly catch empty results.
            var groups = localDB.GetGroupsToAddUpdate(dtNow);
            if (groups == null || groups.Count == 0)
            {
                Log.Info("Nie powiodło się pobranie grup do kreatora lub brak grup.");
            }
            var groupDto = Mapper.Map<IList<CoreDto.GroupDto>>(groups);
            if (groupDto == null)
            {
                Log.Info("Nie powiodło się przygotowanie grup do kreatora lub brak grup.");
            }
            
            // Price levels follow the same read, log, map, log pattern. None of these lists can
            // stop the wizard send.
            var priceLevels = localDB.GetPriceLevelsToAddUpdate(dtNow);
            if (priceLevels == null || priceLevels.Count == 0)
            {
                Log.Info("Nie powiodło się pobranie poziomów cen do kreatora lub brak poziomów cen.");
            }
            var priceLevelDto = Mapper.Map<IList<CoreDto.PriceLevelDto>>(priceLevels);
            if (priceLevelDto == null || priceLevelDto.Count == 0)
            {
                Log.Info("Nie powiodło się przygotowanie poziomów cen do kreatora lub brak poziomów cen.");
            }
            
            // Payment methods: same pattern, with the result logged and still sent when empty.
            var paymentMethods = localDB.GetPaymentMethodsToAddUpdate(dtNow);
            if (paymentMethods == null || paymentMethods.Count == 0)
            {
                Log.Info("Nie powiodło się pobranie sposobów płatności do kreatora lub brak sposobów płatności.");
            }
            var paymentMethodDto = Mapper.Map<IList<CoreDto.PaymentMethodDto>>(paymentMethods);
            if (paymentMethodDto == null || paymentMethodDto.Count == 0)
            {
                Log.Info("Nie powiodło się przygotowanie sposobów płatności do kreatora lub brak sposobów płatności.");
            }
            
            // Warehouses: same pattern, with no abort on an empty list.
            var warehouses = localDB.GetWarehousesToAddUpdate(dtNow);
            if (warehouses == null || warehouses.Count == 0)
            {
                Log.Info("Nie powiodło się pobranie magazynów do kreatora lub brak magazynów.");
            }
            var warehouseDto = Mapper.Map<IList<CoreDto.WarehouseDto>>(warehouses);
            if (warehouseDto == null || warehouseDto.Count == 0)
            {
                Log.Info("Nie powiodło się przygotowanie magazynów do kreatora lub brak magazynów.");
            }
            
            // Document categories: the last optional part, read with the same timestamp as the
            // rest.
            var documentCategories = localDB.GetDocumentCategoriesToAddUpdate(dtNow);
            if (documentCategories == null || documentCategories.Count == 0)
            {
                Log.Info("Nie powiodło się pobranie kategorii dokumentów do kreatora lub brak kategorii dokumentów.");
            }
            var documentCategoryDto = Mapper.Map<IList<CoreDto.DocumentCategoryDto>>(documentCategories);
            if (documentCategoryDto == null || documentCategoryDto.Count == 0)
            {
                Log.Info("Nie powiodło się przygotowanie kategorii dokumentów do kreatora lub brak kategorii dokumentów.");
            }


            // Everything gathered above goes into one object that is sent in a single call. Unlike
            // the standard export, nothing here is split into packages and nothing is checked
            // against failedSynchroObjects.
            var wizardDataDto = new WizardRequiredDataDto()
            {
                Company = companyDto,
                CustomFields = customFieldDto,
                Groups = groupDto,
                PriceLeveles = priceLevelDto,
                PaymentMethods = paymentMethodDto,
                Warehouses = warehouseDto,
                DocumentCategories = documentCategoryDto
            };
            // The service answers with a client identifier. The next lines store it as the wizard
            // address and then change the synchro status.
            var clientGuid = _highLevelClient.SendWizardData(wizardDataDto);

            // The synchro status is set to Completed only after the address is saved. An exception
            // from the send leaves both unchanged.
            localDB.SaveWizardAddress(clientGuid);
            localDB.SetSynchroStatus(SynchronizationStateEnumAPI.Completed);
        }

        /// <summary>
        /// Wysyła dane firmy potrzebne do przejścia krateora aktualizacji danych potrzebnych do wysyłania oferowanych produktów do porównywarek
        /// </summary>
        public string SendWizardUpgradeData()
        {
            // The same data as the registration wizard, but this variant reports progress, goes to
            // a different client call and returns the service answer. It does not store the answer
            // or change the synchro status.
            OnProgressMarque();

            // As in SendWizardRegistrationData, the locator result is used without a null check.
            var localDB = _baseLocalDBLocator();

            // A shared timestamp for all reads below. Nothing is marked afterwards, so the rows
            // stay pending for the standard export.
            var dtNow = DateTime.Now;

            // A missing or unmappable company throws InvalidWizardDataException. The marquee set
            // above then stays on, because the exception leaves before OnProgressDisable.
            if (localDB.GetCompany() == null)
            {
                throw new InvalidWizardDataException("Nie powiodło się pobranie danych firmy do kreatora.");
            }
            
            var companyDto = Mapper.Map<CoreDto.CompanyDto>(localDB.GetCompany());
            if (companyDto == null)
            {
                throw new InvalidWizardDataException("Nie powiodło się przygotowanie danych firmy do kreatora.");
            }
            
            // Only the first custom field record is taken, the same as in the registration wizard.
            // An empty list gives null and is only logged.
            var customField = localDB.GetCustomFieldsToAddUpdate(dtNow).FirstOrDefault();
            if (customField == null)
            {
                Log.Info("Nie powiodło się pobranie pól własnych do kreatora lub brak pól.");
            }
            var customFieldDto = Mapper.Map<CoreDto.CustomFieldDto>(customField);
            if (customFieldDto == null)
            {
                Log.Info("Nie powiodło się przygotowanie pól własnych do kreatora lub brak pól.");
            }
            
            // Groups, price levels, payment methods, warehouses and document categories are only
            // logged when empty or missing, and they are still sent.
            var groups = localDB.GetGroupsToAddUpdate(dtNow);
            if (groups == null || groups.Count == 0)
            {
                Log.Info("Nie powiodło się pobranie grup do kreatora lub brak grup.");
            }
            var groupDto = Mapper.Map<IList<CoreDto.GroupDto>>(groups);
            if (groupDto == null)
            {
                Log.Info("Nie powiodło się przygotowanie grup do kreatora lub brak grup.");
            }
            
            var priceLevels = localDB.GetPriceLevelsToAddUpdate(dtNow);
            if (priceLevels == null || priceLevels.Count == 0)
            {
                Log.Info("Nie powiodło się pobranie poziomów cen do kreatora lub brak poziomów cen.");
            }
            var priceLevelDto = Mapper.Map<IList<CoreDto.PriceLevelDto>>(priceLevels);
            if (priceLevelDto == null || priceLevelDto.Count == 0)
            {
                Log.Info("Nie powiodło się przygotowanie poziomów cen do kreatora lub brak poziomów cen.");
            }
            
            var paymentMethods = localDB.GetPaymentMethodsToAddUpdate(dtNow);
            if (paymentMethods == null || paymentMethods.Count == 0)
            {
                Log.Info("Nie powiodło się pobranie sposobów płatności do kreatora lub brak sposobów płatności.");
            }
            var paymentMethodDto = Mapper.Map<IList<CoreDto.PaymentMethodDto>>(paymentMethods);
            if (paymentMethodDto == null || paymentMethodDto.Count == 0)
            {
                Log.Info("Nie powiodło się przygotowanie sposobów płatności do kreatora lub brak sposobów płatności.");
            }
            
            var warehouses = localDB.GetWarehousesToAddUpdate(dtNow);
            if (warehouses == null || warehouses.Count == 0)
            {
                Log.Info("Nie powiodło się pobranie magazynów do kreatora lub brak magazynów.");
            }
            var warehouseDto = Mapper.Map<IList<CoreDto.WarehouseDto>>(warehouses);
            if (warehouseDto == null || warehouseDto.Count == 0)
            {
                Log.Info("Nie powiodło się przygotowanie magazynów do kreatora lub brak magazynów.");
            }
            
            var documentCategories = localDB.GetDocumentCategoriesToAddUpdate(dtNow);
            if (documentCategories == null || documentCategories.Count == 0)
            {
                Log.Info("Nie powiodło się pobranie kategorii dokumentów do kreatora lub brak kategorii dokumentów.");
            }
            var documentCategoryDto = Mapper.Map<IList<CoreDto.DocumentCategoryDto>>(documentCategories);
            if (documentCategoryDto == null || documentCategoryDto.Count == 0)
            {
                Log.Info("Nie powiodło się przygotowanie kategorii dokumentów do kreatora lub brak kategorii dokumentów.");
            }


            // The same DTO shape and the same contents as in the registration wizard. Only the
            // target client call and the handling of its answer differ.
            var wizardDataDto = new Core.SyncDomain.DTO.WizardRequiredDataDto()
            {
                Company = companyDto,
                CustomFields = customFieldDto,
                Groups = groupDto,
                PriceLeveles = priceLevelDto,
                PaymentMethods = paymentMethodDto,
                Warehouses = warehouseDto,
                DocumentCategories = documentCategoryDto
            };
            // The returned string is passed straight to the caller. An exception from this call
            // propagates, and the marquee stays shown.
            var clientGuid = _highLevelClient.SendWizardUpgradeData(wizardDataDto);

            // Progress is reset only on success. An exception leaves the marquee shown.
            OnProgressDisable();
            return clientGuid;
        }

        /// <summary>
        /// Odpala odzyskiwanie danych bez instalacji wordpressa
        /// </summary>
        public bool StartSimpleRecovery(AdminCredentialsDto credentials)
        {            
            // A pass-through to the high-level client. No local database is read, no progress is
            // reported, and exceptions propagate unchanged.
            return _highLevelClient.StartSimpleRecovery(credentials);            
        }

        /// <summary>
        /// Wysyła informację że przywracanie danych jest już zakończone
        /// </summary>
        public void MarkSimpleRecoveryDone()
        {          
            // A pass-through with no local state touched. Any exception from the client reaches
            // the caller.
            _highLevelClient.MarkSimpleRecoveryDone(); 
        }

        /// <summary>
        /// Usuwa stronę
        /// </summary>
        public bool DeleteWebsite(AdminCredentialsDto credentials)
        {
            // The credentials are handed over unchanged, and the client's boolean answer is
            // returned as is.
            return _highLevelClient.DeleteWebsite(credentials);
        }

        /// <summary>
        /// Wysyła dane do połączenia do już istniejącej instancji wordpressowej strony Smart!Sklep
        /// </summary>
        public string AttachToExistingWebsite(AdminCredentialsWebsiteDto credentials)
        {           
            // Unlike the wizard methods, a null database or an unusable company ends here with an
            // empty string instead of an exception, so a caller can tell failure from success only
            // by checking for "".
            var localDB = _baseLocalDBLocator();
            if (localDB == null)
            {
                return "";
            }

            var companyDtoAPI = localDB.GetCompany();
            // A company without a tax number also gives an empty string. No call is made in that
            // case, because the tax number is written into the credentials before sending.
            if (companyDtoAPI == null || string.IsNullOrEmpty(companyDtoAPI.NIP))
            {
                return "";
            }

            // Spaces and dashes are removed from the tax number before sending. Example:
            // "123-456-78 90" becomes "1234567890".
            credentials.NIP = companyDtoAPI.NIP.Replace(" ", "").Replace("-", "");

            // The public client, not the high-level one, performs the attach. Its answer is
            // returned to the caller as the https address.
            var httpsAddress = _publicClient.AttachToExistingWebsite(credentials);
            // Sets progress back to 0 even though this method never switched to marquee, leaving
            // the listener in the same idle state as after the other operations.
            OnProgressDisable();
            return httpsAddress;
        }

        /// <summary>
        /// Wykonuje synchronizację dla przekazananych argumentów
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="failedSynchroObjects"></param>
        public void StandardSynchronization(SyncSettingsDto settings, FailedSynchroObjects failedSynchroObjects)
        {
            // Full export run. Additions and updates go first, parents before children, for
            // example groups and producers before products, and products before their amounts,
            // features, pictures and prices. Deletions then run in reverse, children before
            // parents, so nothing on the service points to a removed parent. Optional steps depend
            // on which versioned local database interface the instance implements.
            var localDB = _baseLocalDBLocator();

            // The executable module name prefixes the start message, so the log shows which
            // process ran the export. Warn level keeps this line visible under an Info-hiding
            // threshold.
            Log.Warn($"{Process.GetCurrentProcess().MainModule.ModuleName}: Rozpoczęcie standardowego synchronizowania danych - eksport");
            // Used only for the total duration logged at the end.
            var dtStart = DateTime.Now;

            // The marquee stays on until the first step that has data reports a fraction.
            OnProgressMarque();

            Log.Info("Dodawanie i aktualizowanie");

            Log.Info(" Dokumentów");
            // Each package size is read from appSettings and parsed with Int32.Parse at every
            // call. A missing key passes null and throws ArgumentNullException, and a non-numeric
            // value throws FormatException. Both happen while the arguments are evaluated, outside
            // any try in AddUpdate, so they end the whole export.
            AddUpdate<DocumentDto, DocumentDtoAPI>(
                GetAction: localDB.GetDocumentsToAddUpdate,
                MarkAction: localDB.MarkDocumentsUpdated,
                UpdateAction: _highLevelClient.AddUpdateDocuments,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            Log.Info(" Cech asortymentu");
            // The boolean results of these AddUpdate calls are ignored. Only the promotion steps
            // use the returned value.
            AddUpdate<FeatureDto, FeatureDtoAPI>(
                GetAction: localDB.GetFeaturesToAddUpdate,
                MarkAction: localDB.MarkFeaturesUpdated,
                UpdateAction: _highLevelClient.AddUpdateFeatures,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            Log.Info(" Grup");
            // Local database methods are passed as delegates. AddUpdate calls GetAction with its
            // own timestamp and MarkAction with the same one.
            AddUpdate<GroupDto, GroupDtoAPI>(
                GetAction: localDB.GetGroupsToAddUpdate,
                MarkAction: localDB.MarkGroupsUpdated,
                UpdateAction: _highLevelClient.AddUpdateGroups,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            // Document categories are added only for the Web website type, but the deletion step
            // further down runs for any website type.
            if (settings.WebsiteType == WebsiteTypeEnum.Web)
            {
                Log.Info(" Kategorii dokumentów");
                AddUpdate<DocumentCategoryDto, DocumentCategoryDtoAPI>(
                    GetAction: localDB.GetDocumentCategoriesToAddUpdate,
                    MarkAction: localDB.MarkDocumentCategoriesUpdated,
                    UpdateAction: _highLevelClient.AddUpdateDocumentCategories,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            }
            Log.Info(" Stawek VAT");
            // VAT stakes and the following catalogue kinds all use DefaultPackageSize.
            AddUpdate<VATStakeDto, VATStakeDtoAPI>(
                GetAction: localDB.GetVATStakesToAddUpdate,
                MarkAction: localDB.MarkVATStakesUpdated,
                UpdateAction: _highLevelClient.AddUpdateVATStakes,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            Log.Info(" Magazynów");
            AddUpdate<WarehouseDto, WarehouseDtoAPI>(
                GetAction: localDB.GetWarehousesToAddUpdate,
                MarkAction: localDB.MarkWarehousesUpdated,
                UpdateAction: _highLevelClient.AddUpdateWarehouses,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            Log.Info(" Walut");
            AddUpdate<CurrencyDto, CurrencyDtoAPI>(
                GetAction: localDB.GetCurrencyToAddUpdate,
                MarkAction: localDB.MarkCurrencyUpdated,
                UpdateAction: _highLevelClient.AddUpdateCurrency,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            Log.Info(" Form płatności");
            AddUpdate<PaymentMethodDto, PaymentMethodDtoAPI>(
                GetAction: localDB.GetPaymentMethodsToAddUpdate,
                MarkAction: localDB.MarkPaymentMethodsUpdated,
                UpdateAction: _highLevelClient.AddUpdatePaymentMethods,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            Log.Info(" Poziomów cen");
            AddUpdate<PriceLevelDto, PriceLevelDtoAPI>(
                GetAction: localDB.GetPriceLevelsToAddUpdate,
                MarkAction: localDB.MarkPriceLevelsUpdated,
                UpdateAction: _highLevelClient.AddUpdatePriceLevels,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            Log.Info(" Pól własnych");
            AddUpdate<CustomFieldDto, CustomFieldDtoAPI>(
                GetAction: localDB.GetCustomFieldsToAddUpdate,
                MarkAction: localDB.MarkCustomFieldsUpdated,
                UpdateAction: _highLevelClient.AddUpdateCustomFields,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
             Log.Info(" Producentów");
            // Producers have their own package size key instead of DefaultPackageSize.
            AddUpdate<ProducerDto, ProducerDtoAPI>(
                 GetAction: localDB.GetProducersToAddUpdate,
                 MarkAction: localDB.MarkProducersUpdated,
                 UpdateAction: _highLevelClient.AddUpdateProducers,
                 packageSize: Int32.Parse(ConfigurationManager.AppSettings["ProducersSendingPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            // Optional steps are enabled by casting the same database instance to the versioned
            // interfaces. An instance that does not implement one gets null and skips that block,
            // both here and in the matching deletion block below.
            var localDB_V6 = localDB as ISyncBaseLocalDB_V6;
            if (localDB_V6 != null)
            {
                Log.Info(" Modeli");
                // Variant groups and feature keys are sent before products, and the links between
                // feature keys and features come after both the keys and the features sent
                // earlier.
                AddUpdate<ProductVariantGroupDto, ProductVariantGroupDtoAPI>(
                    GetAction: localDB_V6.GetProductVariantGroupsToAddUpdate,
                    MarkAction: localDB_V6.MarkProductVariantGroupsUpdated,
                    UpdateAction: _highLevelClient.AddUpdateProductVariantGroups,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
                Log.Info(" Właściwości");
                AddUpdate<FeatureKeyDto, FeatureKeyDtoAPI>(
                    GetAction: localDB_V6.GetFeatureKeysToAddUpdate,
                    MarkAction: localDB_V6.MarkFeatureKeysUpdated,
                    UpdateAction: _highLevelClient.AddUpdateFeatureKeys,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
                Log.Info(" Powiązań cech z właściwościami");
                AddUpdate<FeatureKeyFeatureDto, FeatureKeyFeatureDtoAPI>(
                    GetAction: localDB_V6.GetFeatureKeyFeaturesToAddUpdate,
                    MarkAction: localDB_V6.MarkFeatureKeyFeaturesUpdated,
                    UpdateAction: _highLevelClient.AddUpdateFeatureKeyFeatures,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            }
            Log.Info(" Produktów");
            // Products are sent before product-dependent data such as amounts, features, pictures
            // and prices. Those rows refer to products that must already exist on the service.
            AddUpdateProducts(packageSize: Int32.Parse(ConfigurationManager.AppSettings["ProductsSendingPackageSize"]),amountOfProducts: settings.AmountOfProducts, failedSynchroObjects: failedSynchroObjects);
            // The V9 attributes use the run's failed set under their own type key. They are sent
            // after products and before product amounts.
            var localDB_V9 = localDB as ISyncBaseLocalDB_V9;
            if (localDB_V9 != null)
            {
                Log.Info(" Atrybutów sklepów internetowych");
                // Attributes use their own package size key, and the deletion step below uses the
                // same key.
                AddUpdate<ProductAttributesOfPriceComparisonSitesDto, ProductAttributesOfPriceComparisonSitesDtoAPI>(
                    GetAction: localDB_V9.GetProductAttributesOfPriceComparisonSitesToAddUpdate,
                    MarkAction: localDB_V9.MarkProductAttributesOfPriceComparisonSitesUpdated,
                    UpdateAction: _highLevelClient.AddUpdateProductAttributesOfPriceComparisonSites,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["ProductAttributesOfPriceComparisonSitesPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            }
            
            Log.Info(" Ilości produktów");
            // Amounts, features and prices each have their own package size key. The deletions
            // further down use the same keys, except for the price factor.
            AddUpdate<ProductAmountDto, ProductAmountDtoAPI>(
                GetAction: localDB.GetProductAmountsToAddUpdate,
                MarkAction: localDB.MarkProductAmountsUpdated,
                UpdateAction: _highLevelClient.AddUpdateProductAmounts,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["ProductAmountsSendingPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            Log.Info(" Cech produktów");
            AddUpdate<ProductFeatureDto, ProductFeatureDtoAPI>(
                 GetAction: localDB.GetProductFeaturesToAddUpdate,
                 MarkAction: localDB.MarkProductFeaturesUpdated,
                 UpdateAction: _highLevelClient.AddUpdateProductFeatures,
                 packageSize: Int32.Parse(ConfigurationManager.AppSettings["ProductFeaturesSendingPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            Log.Info(" Zdjęć produktów");
            // Pictures go through their own paged loop, bounded by both the product limit and the
            // picture limit from the run settings.
            AddUpdateProductPictures(packageSize: Int32.Parse(ConfigurationManager.AppSettings["ProductPicturesSendingPackageSize"]), amountOfProducts: settings.AmountOfProducts, amountOfPictures: settings.AmountOfPictures, failedSynchroObjects: failedSynchroObjects);
            Log.Info(" Cen produktów");
            // Price packages are ten times the configured ProductPricesSendingPackageSize, while
            // the price deletion below uses the setting without the factor. Example: a setting of
            // 100 sends 1000 prices per package here and deletes in packages of 100.
            AddUpdate<ProductPriceDto, ProductPriceDtoAPI>(
                GetAction: localDB.GetProductPricesToAddUpdate,
                MarkAction: localDB.MarkProductPricesUpdated,
                UpdateAction: _highLevelClient.AddUpdateProductPrices,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["ProductPricesSendingPackageSize"]) * 10, failedSynchroObjects: failedSynchroObjects);

            // Newsletter subscriptions are sent only when the database implements V3. The matching
            // unsubscriptions run in the deletion part near the end.
            var localDB_V3 = localDB as ISyncBaseLocalDB_V3;
            if (localDB_V3 != null)
            {
                Log.Info(" Adresów e-mail do zarejestrowania w newsletterze");
                SendSubscribedEmails(localDB_V3);
            }

            // The desktop version is read once per run here and reused for both the discount and
            // the promotion decisions below. A failure in this lookup is not caught and stops the
            // export.
            var clientVersion = _productDBApi.GetDesktopApplicationVersion(_applicationData.LaunchArguments.GetConnectionString());

            var localDB_V8 = localDB as ISyncBaseLocalDB_V8;
            if (localDB_V8 != null)
            {
                Log.Info(" Rabatów");

                // For the two Platinum client types up to this version, discounts are marked as
                // updated through the direct API instead of the local database. Any other version
                // or type uses the local database.
                var unsupportedV8ExportDiscounts = new Version(1, 4703, 20, 3844);
                if (
                    (clientVersion.ClientType == ClientType.PlatinumNavireo ||
                    clientVersion.ClientType == ClientType.PlatinumVirtualVersion) && 
                    clientVersion.Version <= unsupportedV8ExportDiscounts)
                {
                    // _directAPI supplies only the mark callback here. Reading still uses the V8
                    // local database, and sending still uses the high-level client, with the same
                    // package size as the other branch.
                    AddUpdate<DiscountDto, DiscountDtoAPI>(
                    GetAction: localDB_V8.GetDiscountsToAddUpdate,
                    MarkAction: _directAPI.MarkDiscountsUpdated,
                    UpdateAction: _highLevelClient.AddUpdateDiscounts,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
                }
                else
                {
                    AddUpdate<DiscountDto, DiscountDtoAPI>(
                    GetAction: localDB_V8.GetDiscountsToAddUpdate,
                    MarkAction: localDB_V8.MarkDiscountsUpdated,
                    UpdateAction: _highLevelClient.AddUpdateDiscounts,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
                }
                
                
            }

            var localDB_V7 = localDB as ISyncBaseLocalDB_V7;
            if (localDB_V7 != null)
            {
                Log.Info(" Klientów");
                // Customers use their own package size key, and the customer deletion at the end
                // uses the same key.
                AddUpdate<CustomerDto, CustomerDtoAPI>(
                    GetAction: localDB_V7.GetCustomersToAddUpdate,
                    MarkAction: localDB_V7.MarkCustomersUpdated,
                    UpdateAction: _highLevelClient.AddUpdateCustomers,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["CustomersSendingPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            }
                        
            // Promotions are synchronized for Navireo clients of any version, or for any client
            // newer than this version. Other clients skip both sending and deleting promotions.
            var unsupportedV7ExportPromotions = new Version(1, 4401, 10, 3667);
            // Starts false and is raised only by the promotion add and delete steps below. It
            // decides whether a recalculation is requested.
            var promotionsDeleted = false;
            // Clients of type Navireo pass at any version. For other types, System.Version
            // compares component by component, so 1.4401.10.3668 passes and 1.4401.10.3667 does
            // not.
            if (localDB_V7 != null && 
                (
                clientVersion.ClientType == ClientType.Navireo || 
                clientVersion.Version > unsupportedV7ExportPromotions
                )
                )
            {
                Log.Info(" Promocji");
                // The |= keeps the flag true once any promotion step sent something. It covers
                // adding and deleting, despite its name.
                promotionsDeleted |= AddUpdate<PromotionDto, PromotionDtoAPI>(
                    GetAction: localDB_V7.GetPromotionsToAddUpdate,
                    MarkAction: localDB_V7.MarkPromotionsUpdated,
                    UpdateAction: _highLevelClient.AddUpdatePromotions,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["PromotionsSendingPackageSize"]), failedSynchroObjects: failedSynchroObjects);

                Log.Info(" Powiązań promocji z cennikami");
                // The price level links are sent after promotions, so each link is sent after the
                // promotions sent in this run.
                promotionsDeleted |= AddUpdate<PromotionPriceLevelDto, PromotionPriceLevelDtoAPI>(
                    GetAction: localDB_V7.GetPromotionPriceLevelsToAddUpdate,
                    MarkAction: localDB_V7.MarkPromotionPriceLevelsUpdated,
                    UpdateAction: _highLevelClient.AddUpdatePromotionPriceLevels,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["PromotionPriceLevelsSendingPackageSize"]), failedSynchroObjects: failedSynchroObjects);

                Log.Info(" Powiązań promocji z asortymentami");
                promotionsDeleted |= AddUpdate<PromotionProductDto, PromotionProductDtoAPI>(
                    GetAction: localDB_V7.GetPromotionProductsToAddUpdate,
                    MarkAction: localDB_V7.MarkPromotionProductsUpdated,
                    UpdateAction: _highLevelClient.AddUpdatePromotionProduct,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["PromotionProductsSendingPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            }

            // Measurement units are sent before their product links, and both come after products.
            var localDB_V10 = localDB as ISyncBaseLocalDB_V10;
            if (localDB_V10 != null)
            {
                Log.Info(" Jednostek");
                AddUpdate<MeasurementUnitDto, MeasurementUnitDtoAPI>(
                    GetAction: localDB_V10.GetMeasurementUnitsToAddUpdate,
                    MarkAction: localDB_V10.MarkMeasurementUnitsUpdated,
                    UpdateAction: _highLevelClient.AddUpdateMeasurementUnits,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);


                Log.Info(" Powiązań jednostek z asortymentami");
                AddUpdate<ProductMeasurementUnitDto, ProductMeasurementUnitDtoAPI>(
                    GetAction: localDB_V10.GetProductMeasurementUnitsToAddUpdate,
                    MarkAction: localDB_V10.MarkProductMeasurementUnitsUpdated,
                    UpdateAction: _highLevelClient.AddUpdateProductMeasurementUnits,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]), failedSynchroObjects: failedSynchroObjects);
            }

            Log.Info("Usuwanie");

            // The same condition as the adding step. For a given run, promotions are therefore
            // either both sent and deleted, or left out completely.
            if (localDB_V7 != null
                && (
                        clientVersion.ClientType == ClientType.Navireo ||
                        clientVersion.Version > unsupportedV7ExportPromotions
                    )
                )
            {
                Log.Info(" Powiązań promocji z cennikami");
                // Links to price levels and products are deleted before promotions, so no link
                // refers to a removed promotion.
                promotionsDeleted |= Delete(
                    GetAction: localDB_V7.GetPromotionPriceLevelsToDelete,
                    MarkAction: localDB_V7.MarkPromotionPriceLevelsUpdated,
                    DeleteAction: _highLevelClient.DeletePromotionPriceLevels,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["PromotionPriceLevelsSendingPackageSize"]));

                Log.Info(" Powiązań promocji z asortymentami");
                promotionsDeleted |= Delete(
                    GetAction: localDB_V7.GetPromotionProductsToDelete,
                    MarkAction: localDB_V7.MarkPromotionProductsUpdated,
                    DeleteAction: _highLevelClient.DeletePromotionProducts,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["PromotionProductsSendingPackageSize"]));

                Log.Info(" Promocji");
                // Promotions themselves are deleted last of the three promotion kinds, after both
                // kinds of links.
                promotionsDeleted |= Delete(
                    GetAction: localDB_V7.GetPromotionsToDelete,
                    MarkAction: localDB_V7.MarkPromotionsUpdated,
                    DeleteAction: _highLevelClient.DeletePromotions,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["PromotionsSendingPackageSize"]));

                // The service is asked to recalculate promotions only when some promotion data
                // actually changed in this run.
                if (promotionsDeleted)
                {
                    Log.Info("Żądanie przeliczenia promocji");
                    // One recalculation request after all promotion adds and deletes, not one per
                    // package. An exception here is not caught in this method.
                    _highLevelClient.RequestCalculatePromotions();
                }
            }

            Log.Info(" Cen produktów");
            // Product-dependent data is removed before products, and products before producers,
            // groups and other catalogue data.
            Delete(
                GetAction: localDB.GetProductPricesToDelete,
                MarkAction: localDB.MarkProductPricesUpdated,
                DeleteAction: _highLevelClient.DeleteProductPrices,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["ProductPricesSendingPackageSize"]));
            Log.Info(" Zdjęć produktów");
            // Pictures are deleted through the generic Delete helper, without the paging and
            // failed-set filtering used when adding them.
            Delete(
                GetAction: localDB.GetPicturesToDelete,
                MarkAction: localDB.MarkPicturesUpdated,
                DeleteAction: _highLevelClient.DeleteProductPictures,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["ProductPicturesSendingPackageSize"]));
            Log.Info(" Cech produktów");
            Delete(
                GetAction: localDB.GetProductFeaturesToDelete,
                MarkAction: localDB.MarkProductFeaturesUpdated,
                DeleteAction: _highLevelClient.DeleteProductFeatures,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["ProductFeaturesSendingPackageSize"]));
            Log.Info(" Ilości produktów");
            Delete(
                GetAction: localDB.GetProductAmountsToDelete,
                MarkAction: localDB.MarkProductAmountsUpdated,
                DeleteAction: _highLevelClient.DeleteProductAmounts,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["ProductAmountsSendingPackageSize"]));
            // Attribute, measurement-unit-link and unit deletions all run before products are
            // deleted.
            if (localDB_V9 != null)
            {
                Log.Info(" Atrybutów sklepów internetowych");
                Delete(
                    GetAction: localDB_V9.GetProductAttributesOfPriceComparisonSitesToDelete,
                    MarkAction: localDB_V9.MarkProductAttributesOfPriceComparisonSitesUpdated,
                    DeleteAction: _highLevelClient.DeleteProductAttributesOfPriceComparisonSites,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["ProductAttributesOfPriceComparisonSitesPackageSize"]));
            }
            if (localDB_V10 != null)
            {
                Log.Info("Powiązań jednostek z asortymentami");
                // Product links to units are removed before the units themselves.
                Delete(
                    GetAction: localDB_V10.GetProductMeasurementUnitsToDelete,
                    MarkAction: localDB_V10.MarkProductMeasurementUnitsUpdated,
                    DeleteAction: _highLevelClient.DeleteProductMeasurementUnits,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));

                Log.Info("Jednostek");
                Delete(
                    GetAction: localDB_V10.GetMeasurementUnitsToDelete,
                    MarkAction: localDB_V10.MarkMeasurementUnitsUpdated,
                    DeleteAction: _highLevelClient.DeleteMeasurementUnits,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));
            }
            Log.Info(" Produktów");
            // Products are deleted after all data tied to them, and before producers and the other
            // catalogue data.
            Delete(
                GetAction: localDB.GetProductsToDelete,
                MarkAction: localDB.MarkProductsUpdated,
                DeleteAction: _highLevelClient.DeleteProducts,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["ProductsSendingPackageSize"]));
            // Feature key links, then keys, then variant groups: the reverse of the order in which
            // they were added.
            if (localDB_V6 != null)
            { 
                Log.Info(" Powiązań cech z właściwościami");
                Delete(
                    GetAction: localDB_V6.GetFeatureKeyFeaturesToDelete,
                    MarkAction: localDB_V6.MarkFeatureKeyFeaturesUpdated,
                    DeleteAction: _highLevelClient.DeleteFeatureKeyFeatures,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));
                Log.Info(" Właściwości");
                Delete(
                    GetAction: localDB_V6.GetFeatureKeysToDelete,
                    MarkAction: localDB_V6.MarkFeatureKeysUpdated,
                    DeleteAction: _highLevelClient.DeleteFeatureKeys,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));
                Log.Info(" Modeli");
                Delete(
                    GetAction: localDB_V6.GetProductVariantGroupsToDelete,
                    MarkAction: localDB_V6.MarkProductVariantGroupsUpdated,
                    DeleteAction: _highLevelClient.DeleteProductVariantGroups,
                    packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));

            }
            Log.Info(" Producentów");
            // Producers and the catalogue kinds below use the same package size keys as their
            // adding steps.
            Delete(
                GetAction: localDB.GetProducersToDelete,
                MarkAction: localDB.MarkProducersUpdated,
                DeleteAction: _highLevelClient.DeleteProducers,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["ProducersSendingPackageSize"]));
            Log.Info(" Pól własnych");
            Delete(
                GetAction: localDB.GetCustomFieldsToDelete,
                MarkAction: localDB.MarkCustomFieldsUpdated,
                DeleteAction: _highLevelClient.DeleteCustomFields,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));
            Log.Info(" Poziomów cen");
            Delete(
                GetAction: localDB.GetPriceLevelsToDelete,
                MarkAction: localDB.MarkPriceLevelsUpdated,
                DeleteAction: _highLevelClient.DeletePriceLevels,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));
            Log.Info(" Form płatności");
            Delete(
                GetAction: localDB.GetPaymentMethodsToDelete,
                MarkAction: localDB.MarkPaymentMethodsUpdated,
                DeleteAction: _highLevelClient.DeletePaymentMethods,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));
            Log.Info(" Walut");
            Delete(
                GetAction: localDB.GetCurrencyToDelete,
                MarkAction: localDB.MarkCurrencyUpdated,
                DeleteAction: _highLevelClient.DeleteCurrency,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));
            Log.Info(" Magazynów");
            Delete(
                GetAction: localDB.GetWarehousesToDelete,
                MarkAction: localDB.MarkWarehousesUpdated,
                DeleteAction: _highLevelClient.DeleteWarehouses,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));
            Log.Info(" Stawek VAT");
            Delete(
                GetAction: localDB.GetVATStakesToDelete,
                MarkAction: localDB.MarkVATStakesUpdated,
                DeleteAction: _highLevelClient.DeleteVATStakes,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));
            Log.Info(" Kategorii dokumentów");
            Delete(
                GetAction: localDB.GetDocumentCategoriesToDelete,
                MarkAction: localDB.MarkDocumentCategoriesUpdated,
                DeleteAction: _highLevelClient.DeleteDocumentCategories,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));
            Log.Info(" Grup");
            Delete(
                GetAction: localDB.GetGroupsToDelete,
                MarkAction: localDB.MarkGroupsUpdated,
                DeleteAction: _highLevelClient.DeleteGroups,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));
            Log.Info(" Cech asortymentu");
            // Features are deleted last among the catalogue data, after the feature key links that
            // point at them were removed above.
            Delete(
                GetAction: localDB.GetFeaturesToDelete,
                MarkAction: localDB.MarkFeaturesUpdated,
                DeleteAction: _highLevelClient.DeleteFeatures,
                packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));
            
            // Unsubscriptions are sent after the other deletions, mirroring the subscriptions sent
            // after prices.
            if (localDB_V3 != null)
            {
                Log.Info(" Adresów e-mail do wyrejestrowania z newslettera");
                SendUnsubscribedEmails(localDB_V3);
            }

            // Customers and discounts are deleted at the very end, after the newsletter step.
            if (localDB_V7 != null)
            {
                Log.Info(" Klientów");
                Delete(
                  GetAction: localDB_V7.GetCustomersToDelete,
                  MarkAction: localDB_V7.MarkCustomersUpdated,
                  DeleteAction: _highLevelClient.DeleteCustomers,
                  packageSize: Int32.Parse(ConfigurationManager.AppSettings["CustomersSendingPackageSize"]));
            }

            if (localDB_V8 != null)
            {
                Log.Info(" Rabatów");
                // Discount deletions are always marked through the V8 local database, with no
                // client version check like the one used when adding discounts.
                Delete(
                  GetAction: localDB_V8.GetDiscountsToDelete,
                  MarkAction: localDB_V8.MarkDiscountsUpdated,
                  DeleteAction: _highLevelClient.DeleteDiscounts,
                  packageSize: Int32.Parse(ConfigurationManager.AppSettings["DefaultPackageSize"]));
            }
            
            // The duration covers everything since dtStart, including steps whose errors were only
            // logged, and is written as a TimeSpan.
            var dtDiff = DateTime.Now - dtStart;
            Log.Warn($"Zakonczenie standardowego synchronizowania danych - eksport, całkowity czas trwania: {dtDiff}");

            // Progress goes back to 0 only here. An exception that escapes earlier, such as
            // forbidden or unauthorized, skips both this and the end log line.
            OnProgressDisable();
        }

        /// <summary>
        /// True for the two Platinum client types. The version is read from the desktop database on
        /// every call.
        /// </summary>
        private bool IsNavireoOrGT()
        {
            var clientVersion = _productDBApi.GetDesktopApplicationVersion(_applicationData.LaunchArguments.GetConnectionString());
            return clientVersion.ClientType == ClientType.PlatinumVirtualVersion || clientVersion.ClientType == ClientType.PlatinumNavireo;
        }

        /// <summary>
        /// Sends local deletions in packages and marks the results that succeeded and carry an id
        /// from the service. Returns true when anything was sent. Only SyncApiException is caught
        /// here. Other exceptions, including forbidden and unauthorized, propagate and abort the
        /// rest of the export.
        /// </summary>
        private bool Delete(Func<DateTime, IList<int>> GetAction, Action<IList<IdPairAPI>, DateTime> MarkAction, Func<IList<int>, IList<SyncEntityResultDto>> DeleteAction, Int32 packageSize)
        {
            try
            {
                // Taken once and passed both to GetAction and to every MarkAction call, so each
                // mark uses the moment the list was read.
                var dtNow = DateTime.Now;

                // GetAction returns local ids to delete. A null or empty list means nothing is
                // sent, and false is returned.
                var entitiesToDelete = GetAction(dtNow);
                if (entitiesToDelete != null && entitiesToDelete.Count > 0)
                {
                    // Ceiling division, the same as in AddUpdate. Example: 101 ids with
                    // packageSize 50 gives 3 packages.
                    int count = entitiesToDelete.Count / packageSize; if(entitiesToDelete.Count % packageSize > 0) { count++; }
                    OnProgressChanged(0);
                    for (int i = 0; i < count; i++)
                    {
                        // Skip and Take pick package i from the id list. Only the last package can
                        // be shorter than packageSize.
                        var results = DeleteAction(entitiesToDelete.Skip(i * packageSize).Take(packageSize).ToList());
                        // Results without ZenrilioId are not marked, so those deletions are
                        // attempted again in the next run.
                        MarkAction(results.Where(e => e.Success && e.ZenrilioId != null).Select(e => new IdPairAPI(e.SubiektId, (int)e.ZenrilioId)).ToList(), dtNow);

                        // Failed results are only logged. Delete does not add them to
                        // failedSynchroObjects, and since they stay unmarked they are retried in
                        // the next run.
                        LogFailedResults(results);

                        // Reports the fraction reached before the current package, as in
                        // AddUpdate. With 3 packages the values are 0, 0.33 and 0.67, then 1 after
                        // the loop.
                        OnProgressChanged((double)i / count);
                    }

                    OnProgressChanged(1);
                    // True means at least one package was sent, even if every result failed.
                    // StandardSynchronization relies on this only for promotions.
                    return true;
                }
            }
            catch (SyncApiException ex)
            {
                // A service error stops the remaining packages of this kind only. Packages sent
                // before stay marked, and the export continues with the next kind.
                ex.LogException(Log, _syncAppSettingsService.ExtendedLogging);
                OnProgressMarque();
            }

            // Reached on empty input or after a handled SyncApiException. In the second case some
            // packages may already have been sent and marked.
            return false;
        }

        /// <summary>
        /// Generic export of one entity kind. It fetches the changed rows, maps them to DTOs and
        /// drops entities already failed in this run. It then sends them in packages of packageSize
        /// and marks only the successful results with an id assigned by the service. Returns true
        /// only when at least one package was sent. Forbidden and unauthorized errors are rethrown
        /// to stop the whole export; any other error is logged and false is returned.
        /// </summary>
        private bool AddUpdate<TEntity, TEntityAPI>(Func<DateTime, IList<TEntityAPI>> GetAction, Action<IList<IdPairAPI>, DateTime> MarkAction, Func<IList<TEntity>, IList<SyncEntityResultDto>> UpdateAction, Int32 packageSize, FailedSynchroObjects failedSynchroObjects)
            where TEntity : GenericDto
        {
            try
            {
                // The type name is the key in failedSynchroObjects, so it must stay identical
                // between adding and checking.
                var typeOfTEntity = typeof(TEntity).ToString();

                // The same timestamp is used to read and to mark the rows of this kind.
                var dtNow = DateTime.Now;

                // Rows from the local database are mapped to the service DTO type with AutoMapper.
                // A mapping error lands in the general catch and returns false.
                var entities = Mapper.Map<IList<TEntity>>(GetAction(dtNow));
                if (entities != null)
                {
                    // Entities that failed earlier in this run under the same type key are logged
                    // as omitted and left out. They are not marked, so they stay pending for the
                    // next run.
                    var omittedEntities = entities.Where(el => failedSynchroObjects.IsFailed(typeOfTEntity, el.SubiektId)).ToList();
                    LogOmittedEntities(omittedEntities);
                    entities = entities.Where(el => !failedSynchroObjects.IsFailed(typeOfTEntity, el.SubiektId)).ToList();
                }
                if (entities != null && entities.Count > 0)
                {
                    // Ceiling division. Example: 250 entities with packageSize 100 gives 2 full
                    // packages plus 1 partial, so count is 3. A packageSize of 0 throws
                    // DivideByZeroException, which the general catch below logs.
                    int count = entities.Count / packageSize; if (entities.Count % packageSize > 0) { count++; }
                    OnProgressChanged(0);
                    for (int i = 0; i < count; i++)
                    {
                        // Each package is one service call. An exception partway through leaves
                        // earlier packages marked and later ones unsent.
                        var results = UpdateAction(entities.Skip(i * packageSize).Take(packageSize).ToList());

                        // Only successes with a ZenrilioId are marked. A success without an id
                        // stays pending like a failure, but it is not added to the failed set.
                        MarkAction(
                            results.Where(e => e.Success && e.ZenrilioId != null).Select(e => new IdPairAPI(e.SubiektId, (int)e.ZenrilioId)).ToList(),
                            dtNow);

                        foreach (var result in results.Where(el => !el.Success))
                        {
                            // Failures are remembered, so later calls in the same run with the
                            // same type skip these entities instead of retrying them.
                            failedSynchroObjects.AddFailed(typeOfTEntity, result.SubiektId);
                        }

                        // An InvalidCastException from LogFailedResults goes to the general catch
                        // below, after this package has already been marked.
                        LogFailedResults(results);

                        // Reports the fraction before the package that just finished, so progress
                        // reaches 1 only in the call after the loop.
                        OnProgressChanged((double)i / count);
                    }

                    OnProgressChanged(1);
                    return true;
                }
            }
            catch (SyncApiException ex)
            {
                // Service errors are logged with the extended logging setting, and the listener
                // goes back to marquee. False is returned even when some packages were already
                // sent and marked.
                ex.LogException(Log, _syncAppSettingsService.ExtendedLogging);
                OnProgressMarque();
            }
            catch (SyncApiForbiddenException)
            {
                // The bare throw keeps the stack trace. These two exception types leave
                // StandardSynchronization and stop the rest of the export.
                throw;
            }
            catch (SyncApiUnauthorizedException)
            {
                throw;
            }
            catch(Exception ex)
            {
                // Any other failure, such as DivideByZeroException from a zero package size or a
                // mapping error, is only logged, and the export moves on to the next kind.
                ex.LogException(Log, _syncAppSettingsService.ExtendedLogging);
                OnProgressMarque();
            }

            return false;
        }
       
        /// <summary>
        /// Sends picture metadata in pages, receives upload URLs, and uploads each resized picture
        /// directly to blob storage. It uses the same paging rule as products: it only moves to the
        /// next page once the omitted count in the current page reaches packageSize. Unlike
        /// products, the page size stays fixed.
        /// </summary>
        private void AddUpdateProductPictures(Int32 packageSize, int amountOfProducts, Int32 amountOfPictures, FailedSynchroObjects failedSynchroObjects)
        {
            // Failures are keyed by the name of the picture type read from the local database, not
            // by a DTO sent to the service.
            var typeOfTEntity = typeof(ProductPictureDtoAPI).ToString();

            // The locator is called outside the try, so a failure there propagates to
            // StandardSynchronization instead of being logged.
            var localDB = _baseLocalDBLocator();

            try
            {
                var isContinue = true;
                // Every page query and every mark in the loop uses this one timestamp.
                var dbNow = DateTime.Now;
                // Pages are numbered from 1. The page advances only through the omitted-count rule
                // at the end of each pass.
                var page = 1;
                var amountOfOmittedEntities = 0;

                do
                {
                    // Marquee on every pass, since the total number of pictures is not known.
                    OnProgressMarque();

                    // Page, package size and the two limits from the run settings go to the local
                    // query.
                    var pictures = localDB.GetPicturesToAddUpdate(dbNow, page, packageSize, amountOfProducts, amountOfPictures);

                    // A null or empty page is the only normal exit. Progress is then reported as
                    // complete.
                    if (pictures == null || pictures.Count == 0)
                    {
                        isContinue = false;
                        OnProgressChanged(1);
                        break;
                    }

                    // The lookups run only when this type already has failures recorded in the
                    // run.
                    if (failedSynchroObjects.IsAnyFailed(typeOfTEntity))
                    {
                        var omittedEntities = pictures.Where(p => failedSynchroObjects.IsFailed(typeOfTEntity, p.SubiektId)).ToList();
                        LogOmittedEntities(omittedEntities);
                        amountOfOmittedEntities += omittedEntities.Count();
                        pictures = pictures.Where(p => !failedSynchroObjects.IsFailed(typeOfTEntity, p.SubiektId)).ToList();
                    }

                    // Only metadata goes to the service, and the picture bytes are not part of
                    // this call. When nothing is left after filtering, no call is made and an
                    // empty URL list is used.
                    var pictureUrls = pictures.Any() ? _highLevelClient.AddUpdateProductPictures(pictures.Select(e => new ProductPictureInfoDto() { SubiektId = e.SubiektId, ZenrilioId = e.ZenrilioId, ZenrilioProductId = e.ZenrilioProductId, IsMain = e.IsMain }).ToList())
                        : new List<ProductPictureUrlDto>();

                    foreach (var pictureToAdd in pictures)
                    {
                        // A picture with no matching URL in the response is treated as failed for
                        // the rest of this run, so it is filtered out of later pages.
                        if (!pictureUrls.Any(url => url.SubiektId == pictureToAdd.SubiektId))
                        {
                            failedSynchroObjects.AddFailed(typeOfTEntity, pictureToAdd.SubiektId);
                        }
                    }

                    // The loop runs over the returned URLs, not the local list. A URL whose
                    // SubiektId is not in this page finds no picture, and the resulting exception
                    // goes to the inner catch like a failed upload.
                    foreach(var pictureUrl in pictureUrls)
                    {
                        // An empty URL skips the upload, but the picture is still marked as
                        // updated below.
                        if (!string.IsNullOrEmpty(pictureUrl.Url))
                        {
                            try
                            {
                                var pictureToAdd = pictures.FirstOrDefault(e => e.SubiektId == pictureUrl.SubiektId);
                                // A picture without bytes is neither uploaded nor marked, so it
                                // stays pending; like a failed upload, it counts as omitted.
                                if (pictureToAdd.Picture == null)
                                {
                                    amountOfOmittedEntities++;
                                    continue;
                                }
                                // The blob reference is built from the returned URL alone, with no
                                // other storage settings used here.
                                CloudBlockBlob blob = new CloudBlockBlob(new Uri(pictureUrl.Url));

                                // The stored bytes are resized before upload. An exception from
                                // the resizer is handled by the inner catch.
                                var picture = ImageResizer.Resize(pictureToAdd.Picture);
                                // Cache lifetime of 604800 seconds, that is 7 days (7 × 24 ×
                                // 3600).
                                blob.Properties.CacheControl = "public, max-age=604800";
                                // The content type is taken from the file name extension through
                                // System.Web MimeMapping.
                                blob.Properties.ContentType = MimeMapping.GetMimeMapping(pictureToAdd.FileName);
                                using (var stream = new MemoryStream(picture))
                                {
                                    // Rewinding the stream before upload keeps the whole buffer
                                    // being sent.
                                    stream.Position = 0;
                                    // The cache and content type properties set above go with this
                                    // upload of the resized bytes.
                                    blob.UploadFromStream(stream);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed upload is not marked, so the picture stays pending. It
                                // is only counted here to push paging forward, and it is not added
                                // to the failed set.
                                amountOfOmittedEntities++;
                                ex.LogException(Log, _syncAppSettingsService.ExtendedLogging);
                                continue;
                            }
                        }

                        // Each picture is marked on its own right after its upload. A later
                        // failure in the page therefore does not cause already uploaded pictures
                        // to be sent again.
                        localDB.MarkPicturesUpdated(
                            new List<IdPairAPI>() { new IdPairAPI(pictureUrl.SubiektId, pictureUrl.ZenrilioId) }, dbNow);
                    }

                    // Pictures the service returned no URL for count as omitted, and they were
                    // already added to the failed set above. Example: 50 sent and 47 URLs returned
                    // adds 3.
                    amountOfOmittedEntities += pictures.Count - pictureUrls.Count;

                    // The counter is reset after the page advances, so each page keeps its own
                    // count. Example: with packageSize 50, 30 omitted on one pass and 25 on the
                    // next make 55, so the loop moves to page 2.
                    if (amountOfOmittedEntities >= packageSize)
                    {
                        page++;
                        amountOfOmittedEntities = 0;
                    }


                }
                while (isContinue);


            }
            catch (SyncApiException ex)
            {
                // A service error ends the whole picture loop. Pictures already marked stay
                // marked, and the export continues with prices.
                ex.LogException(Log, _syncAppSettingsService.ExtendedLogging);
                OnProgressMarque();
            }
            catch (SyncApiForbiddenException)
            {
                throw;
            }
            catch (SyncApiUnauthorizedException)
            {
                throw;
            }
            catch(Exception ex)
            {
                // Any other error also ends the loop and is only logged, with the marquee shown
                // again.
                ex.LogException(Log, _syncAppSettingsService.ExtendedLogging);
                OnProgressMarque();
            }
        }
        
        /// <summary>
        /// Sends products page by page and skips entries that already failed in this run. When a
        /// page is fully omitted (skipped plus rejected reaches packageSize), the page number
        /// advances. Otherwise the same page is requested again with a larger size, because marked
        /// products drop out of the pending set. Example: with packageSize 100 and 30 omitted, the
        /// next request asks for page 1 of size 130, so the 30 omitted ones do not crowd out 30
        /// pending products.
        /// </summary>
        private void AddUpdateProducts(Int32 packageSize, int amountOfProducts, FailedSynchroObjects failedSynchroObjects)
        {
            // Called outside the try, so a locator failure reaches StandardSynchronization
            // directly.
            var localDB = _baseLocalDBLocator();

            try
            {
                // The key is the core ProductDto type name. No other step in this class records or
                // checks failures under it.
                var typeOfTEntity = typeof(ProductDto).ToString();

                var isContinue = true;
                var dbNow = DateTime.Now;
                var page = 1;
                // packageSizeLocal is the size actually requested and grows with the omitted
                // products, while packageSize stays fixed as the threshold for moving to the next
                // page.
                var packageSizeLocal = packageSize;
                var amountOfOmittedEntities = 0;

                do
                {
                    OnProgressMarque();

                    // The query is limited by amountOfProducts. An empty or null page ends the
                    // loop, and it is the only exit apart from an exception.
                    var products = Mapper.Map<IList<ProductDto>>(localDB.GetProductsToAddUpdate(dbNow, page, packageSizeLocal, amountOfProducts));

                    if (products == null || products.Count == 0)
                    {
                        isContinue = false;
                        OnProgressChanged(1);
                        break;
                    }
                    
                    // Same filtering as for pictures: omitted products are logged, counted and
                    // dropped from this pass.
                    if (failedSynchroObjects.IsAnyFailed(typeOfTEntity))
                    {
                        var omittedEntities = products.Where(p => failedSynchroObjects.IsFailed(typeOfTEntity, p.SubiektId)).ToList();
                        LogOmittedEntities(omittedEntities);
                        amountOfOmittedEntities += omittedEntities.Count();
                        products = products.Where(p => !failedSynchroObjects.IsFailed(typeOfTEntity, p.SubiektId)).ToList();
                    }

                    if (products.Any())
                    {
                        // The whole filtered page is sent in one call, without the further split
                        // into packages that AddUpdate does.
                        var results = _highLevelClient.AddUpdateProducts(products);
                        foreach (var result in results.Where(el => !el.Success))
                        {
                            failedSynchroObjects.AddFailed(typeOfTEntity, result.SubiektId);
                        }
                        // Counts rejected results plus products the service returned no result
                        // for. Example: 100 sent, 95 results with 3 failures gives 3 + 5 = 8
                        // omitted.
                        amountOfOmittedEntities += results.Where(e => !e.Success).Count() + (products.Count - results.Count);
                        // Marking comes after the failures are recorded. A success without a
                        // ZenrilioId is neither marked nor counted as omitted, so it is fetched
                        // again on the next pass.
                        localDB.MarkProductsUpdated(results.Where(e => e.Success && e.ZenrilioId != null).Select(e => new IdPairAPI(e.SubiektId, (int)e.ZenrilioId)).ToList(), dbNow);                        
                        LogFailedResults(results);
                    }

                    // Without moving the page, a page made up only of failed or skipped products
                    // would be fetched forever, since they are never marked as updated.
                    if (amountOfOmittedEntities >= packageSize)
                    {
                        amountOfOmittedEntities = 0;
                        packageSizeLocal = packageSize;
                        page++;
                    }

                    // The extra size is cumulative across iterations until the omitted count
                    // reaches packageSize. At that point both the count and the size are reset and
                    // the page moves on.
                    packageSizeLocal += amountOfOmittedEntities;

                }
                while (isContinue);


            }
            catch (SyncApiException ex)
            {
                // A service error ends the product loop. StandardSynchronization then goes on with
                // the steps after products.
                ex.LogException(Log, _syncAppSettingsService.ExtendedLogging);
                OnProgressMarque();
            }
            catch (SyncApiForbiddenException)
            {
                throw;
            }
            catch (SyncApiUnauthorizedException)
            {
                throw;
            }
            catch(Exception ex)
            {
                // Other errors also end the loop and are only logged, with the marquee shown
                // again.
                ex.LogException(Log, _syncAppSettingsService.ExtendedLogging);
                OnProgressMarque();
            }
        }

        /// <summary>
        /// Every failed result is expected to be a SyncEntityResultFailedDto. Any other type makes
        /// the cast throw.
        /// </summary>
        private void LogFailedResults(IList<SyncEntityResultDto> results)
        {
            // Where is lazy, so the filter runs again for each Count() call and for the loop
            // below.
            var failedResults = results.Where(e => !e.Success);

            if (failedResults.Count() > 0)
            {
                // The lines are appended straight after the count text, without a separator before
                // the first entry.
                var builder = new StringBuilder($"Liczba obiektów niezsynchronizowanych: {failedResults.Count()}");
                foreach (var failedResult in failedResults)
                {
                    // LogId exists only on the failed result subtype, which is why the cast is
                    // needed.
                    builder.AppendLine($"LogId: {((SyncEntityResultFailedDto)failedResult).LogId}, SubiektId: {failedResult.SubiektId}, ZenrilioId: {failedResult.ZenrilioId}");
                }
                
                Log.Error(builder.ToString());
            }
        }

        /// <summary>
        /// Writes one warning listing skipped entities. Null or empty input writes nothing.
        /// </summary>
        private void LogOmittedEntities<TEntity>(IList<TEntity> omittedEntities)
            where TEntity : GenericDto
        {
            if (omittedEntities != null && omittedEntities.Count() > 0)
            {
                var builder = new StringBuilder($"Liczba obiektów pominiętych: {omittedEntities.Count()}");
                foreach (var omittedEntity in omittedEntities)
                {
                    builder.AppendLine($"SubiektId: {omittedEntity.SubiektId}");
                }
                
                Log.Warn(builder.ToString());
            }
        }

        /// <summary>
        /// Overload for picture rows from the local database. It writes the same warning text as
        /// the generic version.
        /// </summary>
        private void LogOmittedEntities(IList<ProductPictureDtoAPI> omittedEntities)
        {
            if (omittedEntities != null && omittedEntities.Count() > 0)
            {
                var builder = new StringBuilder($"Liczba obiektów pominiętych: {omittedEntities.Count()}");
                foreach (var omittedEntity in omittedEntities)
                {
                    builder.AppendLine($"SubiektId: {omittedEntity.SubiektId}");
                }
                
                Log.Warn(builder.ToString());
            }
        }

        /// <summary>
        /// Both wrappers share one routine and differ only in the read delegate and the service
        /// call.
        /// </summary>
        private void SendSubscribedEmails(ISyncBaseLocalDB_V3 syncBaseLocalDB_V3)
        {
            SendSubscribedUnsubscribedEmails(syncBaseLocalDB_V3,
                getEmailsToSubscribeOrUnsubscribeAction: syncBaseLocalDB_V3.GetSubscribedEmails,
                updateCloudAction: _highLevelClient.SubscribeEmails);
        }

        private void SendUnsubscribedEmails(ISyncBaseLocalDB_V3 syncBaseLocalDB_V3)
        {
            SendSubscribedUnsubscribedEmails(syncBaseLocalDB_V3,
                getEmailsToSubscribeOrUnsubscribeAction: syncBaseLocalDB_V3.GetUnsubscribedEmails,
                updateCloudAction: _highLevelClient.UnsubscribeEmails);
        }

        /// <summary>
        /// Sends newsletter subscription changes and marks only the e-mails the service returned.
        /// Only SyncApiException is caught. An e-mail left out of the response stays pending for
        /// the next run.
        /// </summary>
        private void SendSubscribedUnsubscribedEmails(ISyncBaseLocalDB_V3 syncBaseLocalDB_V3, Func<DateTime, IList<TrackingNewsletterDtoAPI>> getEmailsToSubscribeOrUnsubscribeAction, Func<IList<TrackingNewsletterDto>, IList<string>> updateCloudAction)
        {
            try
            {
                var dtNow = DateTime.Now;

                // The same timestamp is used for the read and for MarkChangedNewsletterEmails.
                var mailList = getEmailsToSubscribeOrUnsubscribeAction(dtNow);
                if (mailList != null && mailList.Count > 0)
                {
                    // All addresses go in one call, without packages.
                    var subscribedEmailList = Mapper.Map<IList<TrackingNewsletterDto>>(mailList);
                    var responseList = updateCloudAction(subscribedEmailList);
                    // Marking uses the list of strings returned by the service, not the list that
                    // was sent.
                    syncBaseLocalDB_V3.MarkChangedNewsletterEmails(responseList, dtNow);
                }
            }
            catch (SyncApiException ex)
            {
                // No marquee is shown after an error here, and any other exception type propagates
                // and stops the export.
                ex.LogException(Log, _syncAppSettingsService.ExtendedLogging);
            }
        }

        /// <summary>
        /// Handlers are added and never removed, so registering the same handler twice calls it
        /// twice.
        /// </summary>
        public void RegisterProgressChangedHandler(EventHandler<ProgressChangedEventArgs> handler)
        {
            ProgressChanged += handler;
        }


        /// <summary>
        /// partCompleted is a fraction from 0 to 1 and is reported as a percentage from 0 to 100.
        /// </summary>
        protected virtual void OnProgressChanged(double partCompleted)
        {
            // With no handler registered, nothing is raised. Example: 0.25 is reported as 25 with
            // the marquee off.
            if (ProgressChanged != null)
            {
                var args = new ProgressChangedEventArgs(partCompleted * 100, false);
                ProgressChanged(this, args);
            }
        }

        protected virtual void OnProgressDisable()
        {
            if (ProgressChanged != null)
            {
                // Reports 0 percent with the marquee off. The operations use this as the idle
                // state when they finish.
                var args = new ProgressChangedEventArgs(0 * 100, false);
                ProgressChanged(this, args);
            }
        }

        /// <summary>
        /// Switches the listener to indeterminate progress. It is used while page counts are
        /// unknown and after a handled error.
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
