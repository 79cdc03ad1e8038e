/*
 * Calls the SyncSettings endpoints of a REST service, sending each request through the base
 * class's ExecuteRequest and deserializing JSON response bodies with Newtonsoft.Json. The
 * constructor sets an authenticator built from the token manager with the Sync token type on the
 * shared REST client, so requests made through this client use it. Dates travel as DateTime tick
 * counts in the query string.
 */
using System;
using Zenrilio.Core.SyncDomain.Authorization;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.SyncCore.Common.Security;
using Newtonsoft.Json;
using RestSharp;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{
    public class SyncSettingsClient : BaseSyncClient, ISyncSettingsClient
    {
        #region Constructor

        public SyncSettingsClient(string baseUrl, ZenrilioAccessTokenManager manager,
                                  UserAgentHelper userAgent)
            : base(baseUrl, userAgent)
        {
            _restClient.Authenticator = new ZenrilioAuthenticator(manager, ZenrilioAccessTokenType.Sync, true);
        }
        #endregion

        public StartSyncDto StartSync()
        {
            var request = new RestRequest("SyncSettings/StartSync", Method.POST);

            var response = ExecuteRequest(request);

            return JsonConvert.DeserializeObject<StartSyncDto>(response.Content);
        }
        
        public SyncSettingsDto GetSyncSettings(DateTime? lastSyncDate)
        {
            var request = new RestRequest("SyncSettings/GetSyncSettings", Method.GET);

            // A null date is sent as 0 ticks, the same value DateTime.MinValue gives, so the
            // server cannot tell these two apart.
            request.AddParameter("lastSyncDate",lastSyncDate.HasValue ? lastSyncDate.Value.Ticks : 0L, ParameterType.QueryString);

            var response = ExecuteRequest(request);

            return JsonConvert.DeserializeObject<SyncSettingsDto>(response.Content);
        }

        public void SaveLastSyncDate(DateTime lastSyncDate)
        {
            var request = new RestRequest("SyncSettings/SaveLastSyncDate", Method.POST);

            // Ticks ignore DateTime.Kind, so local and UTC values with the same clock time send
            // the same number.
            request.AddParameter("lastSyncDate", lastSyncDate.Ticks, ParameterType.QueryString);

            ExecuteRequest(request);
        }

        #region Wymagane zgody


        public string GetAgreementUrl()
        {
            var request = new RestRequest("SyncSettings/GetAgreementUrl", Method.GET);

            var response = ExecuteRequest(request);

            // The body is parsed as JSON, so the URL must arrive as a quoted JSON string; bare
            // unquoted text would fail to deserialize.
            return JsonConvert.DeserializeObject<String>(response.Content);
        }

        #endregion
    }
}
