/*
 * Wraps the SyncData endpoints of the web service. Each method builds a RestSharp request, runs it
 * through the base class's ExecuteRequest on the shared authenticated _restClient, and parses the
 * reply body with Json.NET into its return type. Dates are sent as tick counts in the query
 * string.
 */
using Zenrilio.Core.SyncDomain.Authorization;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.SyncCore.Common.Security;
using Newtonsoft.Json;
using RestSharp;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{
	public class SyncDataClient : BaseSyncClient, ISyncDataClient
	{
		public SyncDataClient(string baseUrl, ZenrilioAccessTokenManager manager, UserAgentHelper userAgent) : base(baseUrl, userAgent)
		{
			// Every request from this client is signed by this authenticator, using the
			// SynchroTorrorex token type and the given manager.
			_restClient.Authenticator = new ZenrilioAuthenticator(manager, ZenrilioAccessTokenType.SynchroTorrorex, true);
		}

		public StartSyncDto StartSync()
		{
			var request = new RestRequest("SyncData/StartSync", Method.POST);
			return JsonConvert.DeserializeObject<StartSyncDto>(ExecuteRequest(request).Content);
		}

		public SyncImportDataDto GetSyncSettings(System.DateTime? lastSyncDate)
		{
			var request = new RestRequest("SyncData/GetSyncImportData", Method.GET);
			// A null date is sent as 0, which equals DateTime.MinValue.Ticks, so the two produce
			// the same query value.
			request.AddParameter("lastSyncDate", lastSyncDate.HasValue ? lastSyncDate.Value.Ticks : 0, ParameterType.QueryString);
			return JsonConvert.DeserializeObject<SyncImportDataDto>(ExecuteRequest(request).Content);
		}

		public void SaveLastSyncDate(System.DateTime lastSyncDate)
		{
			var request = new RestRequest("SyncData/SaveLastSyncDate", Method.POST);
			request.AddParameter("lastSyncDate", lastSyncDate.Ticks, ParameterType.QueryString);
			ExecuteRequest(request);
		}

		public string GetAgreementUrl()
		{
			var request = new RestRequest("SyncData/GetAgreementUrl", Method.GET);
			return JsonConvert.DeserializeObject<string>(ExecuteRequest(request).Content);
		}
	}
}
