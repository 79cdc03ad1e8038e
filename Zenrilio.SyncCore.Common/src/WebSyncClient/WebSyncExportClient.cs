/*
 * Sends lists of ids and a fillout type to the server's Export endpoints. Each method builds a
 * POST and hands it to ExecuteRequest, which throws on any failed or non-success response. A
 * method therefore returns only after the server has accepted the call.
 */
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.Core.SyncDomain.Enums;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{
	using Core.SyncDomain.Authorization;

	using Security;

	/// <summary>
	/// Client for the Export endpoints; every request carries the user access token through
	/// ZenrilioAuthenticator.
	/// </summary>
	public class WebSyncExportClient : BaseSyncClient, IWebSyncExportClient
	{
		public WebSyncExportClient(string baseUrl, ZenrilioAccessTokenManager manager, UserAgentHelper userAgent)
			: base(baseUrl, userAgent)
		{
			// Set after the base constructor has created the RestClient, so the authenticator
			// applies to every request this instance sends.
			_restClient.Authenticator = new ZenrilioAuthenticator(manager,
				ZenrilioAccessTokenType.UserAccessToken, true);
		}

		public void MarkDeletedPictures(IList<int> toDel)
		{
			var request = new RestRequest("Export/MarkDeletedPictures", Method.POST);
			request.RequestFormat = DataFormat.Json;
			// The list is serialized as the JSON array body, e.g. [3, 7] for two ids.
			request.AddBody(toDel);
			ExecuteRequest(request);
		}

		public void MarkChangedNewsletterEmails(IList<int> changedNewsletterEmailsZenrilioIds)
		{
			var request = new RestRequest("Export/MarkChangedNewsletterEmails", Method.POST);
			request.RequestFormat = DataFormat.Json;
			request.AddBody(changedNewsletterEmailsZenrilioIds);
			ExecuteRequest(request);
		}

		public void MarkChangedDimensions(IList<int> changedDimensions)
		{
			var request = new RestRequest("Export/MarkChangedDimensions", Method.POST);
			request.RequestFormat = DataFormat.Json;
			request.AddBody(changedDimensions);
			ExecuteRequest(request);
		}

		public List<OrderDto> GetOrders(IList<int> ids)
		{
			var request = new RestRequest("Export/GetOrders", Method.POST);
			request.RequestFormat = DataFormat.Json;
			request.AddBody(ids);
			// The body is parsed only after ExecuteRequest has accepted the status code.
			return JsonConvert.DeserializeObject<List<OrderDto>>(ExecuteRequest(request).Content);
		}

		public void MarkFilloutDone(FilloutType filloutType)
		{
			var request = new RestRequest("Export/MarkFilloutDone", Method.POST);

			// Sent in the query string rather than the body, so no JSON format is set on this
			// request.
			request.AddParameter("filloutType", filloutType, ParameterType.QueryString);

			ExecuteRequest(request);
		}
	}
}
