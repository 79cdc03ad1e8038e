/*
 * Client for the sync, wizard and license endpoints that push local entities to the web service.
 * Most entity types have an add/update method and a delete method. Each is a one-line wrapper that
 * passes a route to AddUpdateGeneric or DeleteDtos, which post the batch as JSON. The reply is
 * read back through SyncEntityResultConverter, so failed entries arrive as
 * SyncEntityResultFailedDto objects inside the result list. All requests go through the base
 * class's ExecuteRequest on a _restClient whose authenticator is set once in the constructor. The
 * remaining methods handle wizard data, website deletion, recovery, newsletter lists and promotion
 * recalculation.
 */
using System.Collections.Generic;
using Zenrilio.Core.SyncDomain.Authorization;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.SyncCore.Common.Security;
using Zenrilio.SyncCore.Common.Utils;
using log4net;
using Newtonsoft.Json;
using RestSharp;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{
	public class SyncHighLevelClient : BaseSyncClient, ISyncHighLevelClient
	{
		private readonly ZenrilioAuthenticator _authenticator;
		private static readonly ILog Log = LogManager.GetLogger(typeof (SyncHighLevelClient));

		public SyncHighLevelClient(string baseUrl, ZenrilioAccessTokenManager manager, IUserAgentHelper userAgentHelper) 
			: base(baseUrl, userAgentHelper)
		{
			// Requests authenticate with the SynchroTorrorex token type; the same authenticator
			// instance is kept so it lives as long as the client.
			_authenticator = new ZenrilioAuthenticator(manager, ZenrilioAccessTokenType.SynchroTorrorex, true);
			_restClient.Authenticator = _authenticator;
		}

		/// <summary>
		/// Posts the wizard data as JSON and returns the reply parsed as a JSON string. No
		/// JsonSerializer is set here, so RestSharp's default body serializer is used, unlike the
		/// entity batches.
		/// </summary>
		public string SendWizardData(WizardRequiredDataDto wizardData)
		{
			var request = new RestRequest("SyncWizard/SendRequiredData", Method.POST) { RequestFormat = DataFormat.Json };
			request.AddBody(wizardData);
			return JsonConvert.DeserializeObject<string>(ExecuteRequest(request).Content);
		}

		/// <summary>
		/// Same as SendWizardData except for the route.
		/// </summary>
		public string SendWizardUpgradeData(WizardRequiredDataDto wizardData)
		{
			var request = new RestRequest("SyncWizard/SendRequiredUpgradeData", Method.POST) { RequestFormat = DataFormat.Json };
			request.AddBody(wizardData);
			return JsonConvert.DeserializeObject<string>(ExecuteRequest(request).Content);
		}
		
		/// <summary>
		/// Posts the admin credentials and reads the reply as a JSON boolean. The Timeout value is
		/// in milliseconds.
		/// </summary>
		public bool DeleteWebsite(AdminCredentialsDto credentials)
		{
			var request = new RestRequest("Licenses/DeleteWebsite", Method.POST) { RequestFormat = DataFormat.Json, Timeout = 300000 }; // 5 minutes...
			request.AddBody(credentials);
			return JsonConvert.DeserializeObject<bool>(ExecuteRequest(request).Content);
		}

		/// <summary>
		/// Each AddUpdate method below only fixes the DTO type and the route. The item type must
		/// derive from GenericDto for AddUpdateGeneric to accept it.
		/// </summary>
		public List<SyncEntityResultDto> AddUpdateDocuments(IList<DocumentDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateDocuments");
		}

		public List<SyncEntityResultDto> AddUpdateFeatures(IList<FeatureDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateFeatures");
		}

		public List<SyncEntityResultDto> AddUpdateGroups(IList<GroupDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateGroups");
		}

		public List<SyncEntityResultDto> AddUpdateDocumentCategories(IList<DocumentCategoryDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateDocumentCategories");
		}

		public List<SyncEntityResultDto> AddUpdateVATStakes(IList<VATStakeDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateVATStakes");
		}

		public List<SyncEntityResultDto> AddUpdateWarehouses(IList<WarehouseDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateWarehouses");
		}

		public List<SyncEntityResultDto> AddUpdateCurrency(IList<CurrencyDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateCurrency");
		}

		public List<SyncEntityResultDto> AddUpdatePaymentMethods(IList<PaymentMethodDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdatePaymentMethods");
		}

		public List<SyncEntityResultDto> AddUpdatePriceLevels(IList<PriceLevelDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdatePriceLevels");
		}

		public List<SyncEntityResultDto> AddUpdateCustomFields(IList<CustomFieldDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateCustomFields");
		}

		public List<SyncEntityResultDto> AddUpdateProducers(IList<ProducerDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateProducers");
		}

		public List<SyncEntityResultDto> AddUpdateProducts(IList<ProductDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateProducts");
		}

		/// <summary>
		/// Product pictures are serialized with RestSharpJsonNetSerializer like the other batches.
		/// The reply, however, is a list of ProductPictureUrlDto read without
		/// SyncEntityResultConverter.
		/// </summary>
		public List<ProductPictureUrlDto> AddUpdateProductPictures(IList<ProductPictureInfoDto> items)
		{
			var request = new RestRequest("SyncHighLevel/AddUpdateProductPictures", Method.POST) {
				JsonSerializer = new RestSharpJsonNetSerializer(),
				RequestFormat = DataFormat.Json
			};
			request.AddBody(items);
			return JsonConvert.DeserializeObject<List<ProductPictureUrlDto>>(ExecuteRequest(request).Content);
		}

		public List<SyncEntityResultDto> AddUpdateProductAmounts(IList<ProductAmountDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateProductAmounts");
		}

		public List<SyncEntityResultDto> AddUpdateProductFeatures(IList<ProductFeatureDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateProductFeatures");
		}

		public List<SyncEntityResultDto> AddUpdateProductPrices(IList<ProductPriceDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateProductPrices");
		}

		/// <summary>
		/// Shared add/update path: the batch is serialized with RestSharpJsonNetSerializer and
		/// posted to the given route. The reply array is then parsed element by element through
		/// SyncEntityResultConverter. For a reply of one object with Success true and one with
		/// Success false, the list holds a SyncEntityResultDto followed by a
		/// SyncEntityResultFailedDto, so a single call can mix succeeded and failed entries.
		/// </summary>
		private List<SyncEntityResultDto> AddUpdateGeneric<DtoType>(IList<DtoType> items, string address) where DtoType : GenericDto
		{
			var request = new RestRequest(address, Method.POST)
			{
				JsonSerializer = new RestSharpJsonNetSerializer(),
				RequestFormat = DataFormat.Json
			};
			request.AddBody(items);
			// Passing the converter makes Json.NET route each list element through its Success
			// check, while the list itself is built normally.
			return JsonConvert.DeserializeObject<List<SyncEntityResultDto>>(ExecuteRequest(request).Content, new SyncEntityResultConverter());
		}

		/// <summary>
		/// Each Delete method below sends only integer ids to DeleteDtos along with its route; no
		/// DTO bodies are sent.
		/// </summary>
		public List<SyncEntityResultDto> DeleteFeatures(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeleteFeatures");
		}

		public List<SyncEntityResultDto> DeleteGroups(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeleteGroups");
		}

		public List<SyncEntityResultDto> DeleteDocumentCategories(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeleteDocumentCategories");
		}

		public List<SyncEntityResultDto> DeleteVATStakes(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeleteVATStakes");
		}

		public List<SyncEntityResultDto> DeleteWarehouses(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeleteWarehouses");
		}

		public List<SyncEntityResultDto> DeleteCurrency(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeleteCurrency");
		}

		public List<SyncEntityResultDto> DeletePaymentMethods(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeletePaymentMethods");
		}

		public List<SyncEntityResultDto> DeletePriceLevels(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeletePriceLevels");
		}

		public List<SyncEntityResultDto> DeleteCustomFields(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeleteCustomFields");
		}

		public List<SyncEntityResultDto> DeleteProducers(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeleteProducers");
		}

		public List<SyncEntityResultDto> DeleteProducts(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeleteProducts");
		}
		
		public List<SyncEntityResultDto> DeleteProductAmounts(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeleteProductAmounts");
		}

		public List<SyncEntityResultDto> DeleteProductFeatures(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeleteProductFeatures");
		}

		/// <summary>
		/// Pictures are deleted through the generic id path, although their add/update method has
		/// its own request and result type.
		/// </summary>
		public List<SyncEntityResultDto> DeleteProductPictures(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeleteProductPictures");
		}

		public List<SyncEntityResultDto> DeleteProductPrices(IList<int> fids)
		{
			return DeleteDtos(fids, "SyncHighLevel/DeleteProductPrices");
		}

		/// <summary>
		/// Shared delete path. The id list goes out as a JSON array through RestSharp's default
		/// serializer. The reply is read through SyncEntityResultConverter like the add/update
		/// results. For example, ids 5 and 7 are posted as the body [5,7], and a failed delete
		/// comes back as a SyncEntityResultFailedDto in the list.
		/// </summary>
		private List<SyncEntityResultDto> DeleteDtos(IList<int> fids, string address)
		{
			var request = new RestRequest(address, Method.POST) { RequestFormat = DataFormat.Json };
			request.AddBody(fids);
			return JsonConvert.DeserializeObject<List<SyncEntityResultDto>>(ExecuteRequest(request).Content, new SyncEntityResultConverter());
		}

		/// <summary>
		/// Follows the same pattern as DeleteWebsite: the credentials are posted as JSON, the reply
		/// is read as a boolean, and the same 300000 ms timeout applies.
		/// </summary>
		public bool StartSimpleRecovery(AdminCredentialsDto credentials)
		{
			var request = new RestRequest("Licenses/StartSimpleRecovery", Method.POST) { RequestFormat = DataFormat.Json, Timeout = 300000 }; // 5 minutes...
			request.AddBody(credentials);
			return JsonConvert.DeserializeObject<bool>(ExecuteRequest(request).Content);
		}

		/// <summary>
		/// Sends a POST with no body and discards the reply. Any failure handling is whatever
		/// ExecuteRequest does.
		/// </summary>
		public void MarkSimpleRecoveryDone()
		{
			var request = new RestRequest("SyncHighLevel/MarkSimpleRecoveryDone", Method.POST);
			ExecuteRequest(request);
		}

		/// <summary>
		/// Both newsletter methods share SubscribeUnsubscribeEmails and differ only in the route.
		/// </summary>
		public IList<string> SubscribeEmails(IList<TrackingNewsletterDto> emailsToSubscribe)
		{
			return SubscribeUnsubscribeEmails("SyncHighLevel/SubscribeEmails", emailsToSubscribe);
		}

		public IList<string> UnsubscribeEmails(IList<TrackingNewsletterDto> emailsToUnsubscribe)
		{
			return SubscribeUnsubscribeEmails("SyncHighLevel/UnsubscribeEmails", emailsToUnsubscribe);
		}

		/// <summary>
		/// Posts the tracking entries with RestSharpJsonNetSerializer and reads the reply as a JSON
		/// array of strings. No per-entry result objects or converter are involved.
		/// </summary>
		private IList<string> SubscribeUnsubscribeEmails(string address, IList<TrackingNewsletterDto> emailsToSubscribeUnsubscribe)
		{
			var request = new RestRequest(address, Method.POST)
			{
				JsonSerializer = new RestSharpJsonNetSerializer(),
				RequestFormat = DataFormat.Json
			};
			request.AddBody(emailsToSubscribeUnsubscribe);
			return JsonConvert.DeserializeObject<IList<string>>(ExecuteRequest(request).Content);
		}

		/// <summary>
		/// From here on the methods return IList instead of List. AddUpdateGeneric and DeleteDtos
		/// still build a List, so the call pattern is the same.
		/// </summary>
		public IList<SyncEntityResultDto> AddUpdateProductVariantGroups(IList<ProductVariantGroupDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateProductVariantGroups");
		}

		public IList<SyncEntityResultDto> AddUpdateFeatureKeys(IList<FeatureKeyDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateFeatureKeys");
		}

		public IList<SyncEntityResultDto> DeleteFeatureKeys(IList<int> zenrilioIds)
		{
			return DeleteDtos(zenrilioIds, "SyncHighLevel/DeleteFeatureKeys");
		}

		public IList<SyncEntityResultDto> DeleteProductVariantGroups(IList<int> zenrilioIds)
		{
			return DeleteDtos(zenrilioIds, "SyncHighLevel/DeleteProductVariantGroups");
		}

		public IList<SyncEntityResultDto> AddUpdateFeatureKeyFeatures(IList<FeatureKeyFeatureDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateFeatureKeyFeatures");
		}

		public IList<SyncEntityResultDto> DeleteFeatureKeyFeatures(IList<int> zenrilioIds)
		{
			return DeleteDtos(zenrilioIds, "SyncHighLevel/DeleteFeatureKeyFeatures");
		}

		/// <summary>
		/// Promotions, their price levels and their products each have an add/update route and a
		/// delete route. Recalculation is a separate call.
		/// </summary>
		public IList<SyncEntityResultDto> AddUpdatePromotions(IList<PromotionDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdatePromotions");
		}

		public IList<SyncEntityResultDto> AddUpdatePromotionPriceLevels(IList<PromotionPriceLevelDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdatePromotionPriceLevels");
		}

		public IList<SyncEntityResultDto> AddUpdatePromotionProduct(IList<PromotionProductDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdatePromotionProduct");
		}

		public IList<SyncEntityResultDto> DeletePromotions(IList<int> zenrilioIds)
		{
			return DeleteDtos(zenrilioIds, "SyncHighLevel/DeletePromotions");
		}

		public IList<SyncEntityResultDto> DeletePromotionPriceLevels(IList<int> zenrilioIds)
		{
			return DeleteDtos(zenrilioIds, "SyncHighLevel/DeletePromotionPriceLevels");
		}

		public IList<SyncEntityResultDto> DeletePromotionProducts(IList<int> zenrilioIds)
		{
			return DeleteDtos(zenrilioIds, "SyncHighLevel/DeletePromotionProducts");
		}

		/// <summary>
		/// Posts with no body, so RequestFormat has nothing to format. The reply is discarded, as
		/// in MarkSimpleRecoveryDone.
		/// </summary>
		public void RequestCalculatePromotions()
		{
			var request = new RestRequest("SyncHighLevel/RequestCalculatePromotions", Method.POST)
			{
				RequestFormat = DataFormat.Json
			};
			ExecuteRequest(request);
		}

		/// <summary>
		/// Customers follow the same generic add/update and delete paths, so CustomerDto must
		/// derive from GenericDto.
		/// </summary>
		public IList<SyncEntityResultDto> AddUpdateCustomers(IList<CustomerDto> customers)
		{
			return AddUpdateGeneric(customers, "SyncHighLevel/AddUpdateCustomers");
		}
		
		public IList<SyncEntityResultDto> DeleteCustomers(IList<int> zenrilioIds)
		{
			return DeleteDtos(zenrilioIds, "SyncHighLevel/DeleteCustomers");
		}

		public IList<SyncEntityResultDto> AddUpdateDiscounts(IList<DiscountDto> discounts)
		{
			return AddUpdateGeneric(discounts, "SyncHighLevel/AddUpdateDiscounts");
		}

		public IList<SyncEntityResultDto> DeleteDiscounts(IList<int> zenrilioIds)
		{
			return DeleteDtos(zenrilioIds, "SyncHighLevel/DeleteDiscounts");
		}

		/// <summary>
		/// This is the same generic add/update and delete pair, applied to price comparison site
		/// attributes. As with every other delete, the delete takes plain integer ids.
		/// </summary>
		public IList<SyncEntityResultDto> AddUpdateProductAttributesOfPriceComparisonSites(IList<ProductAttributesOfPriceComparisonSitesDto> productsAttributesOfPriceComparisionSites)
		{
			return AddUpdateGeneric(productsAttributesOfPriceComparisionSites, "SyncHighLevel/AddUpdateProductAttributesOfPriceComparisonSites");
		}

		public IList<SyncEntityResultDto> DeleteProductAttributesOfPriceComparisonSites(IList<int> zenrilioIds)
		{
			return DeleteDtos(zenrilioIds, "SyncHighLevel/DeleteProductAttributesOfPriceComparisonSites");
		}

		/// <summary>
		/// Measurement units and product measurement units each pair an add/update route with a
		/// delete route, like the entities above.
		/// </summary>
		public IList<SyncEntityResultDto> AddUpdateMeasurementUnits(IList<MeasurementUnitDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateMeasurementUnits");
		}

		public IList<SyncEntityResultDto> DeleteMeasurementUnits(IList<int> zenrilioIds)
		{
			return DeleteDtos(zenrilioIds, "SyncHighLevel/DeleteMeasurementUnits");
		}

		public IList<SyncEntityResultDto> AddUpdateProductMeasurementUnits(IList<ProductMeasurementUnitDto> items)
		{
			return AddUpdateGeneric(items, "SyncHighLevel/AddUpdateProductMeasurementUnits");
		}

		public IList<SyncEntityResultDto> DeleteProductMeasurementUnits(IList<int> zenrilioIds)
		{
			return DeleteDtos(zenrilioIds, "SyncHighLevel/DeleteProductMeasurementUnits");
		}
	}
}
