/*
 * Calls a sync web service through the base class's ExecuteRequest to ping it for its time, check
 * for an update and attach to an existing website. Each method builds a RestRequest, executes it
 * and parses the response body.
 */
using Zenrilio.Core.SyncDomain.DTO;
using Newtonsoft.Json;
using RestSharp;
using System;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{
    public class SyncPublicClient : BaseSyncClient, ISyncPublicClient
    {
        public SyncPublicClient(string baseUrl, UserAgentHelper userAgentHelper)
            : base(baseUrl, userAgentHelper)
        {
        }

        public DateTime Ping()
        {
            var request = new RestRequest("SyncPublic/Ping");
            var response = ExecuteRequest(request);
            // The body is read as a DateTime binary value, so non-numeric content makes long.Parse
            // throw.
            return DateTime.FromBinary(long.Parse(response.Content));
        }

        public UpdateVersionDto CheckUpdate()
        {
            var request = new RestRequest("SyncPublic/CheckUpdate");
            var response = ExecuteRequest(request);
            return JsonConvert.DeserializeObject<UpdateVersionDto>(response.Content);
        }

        public string AttachToExistingWebsite(AdminCredentialsWebsiteDto credentials)
        {
            // The timeout of 300000 milliseconds allows five minutes.
            var request = new RestRequest("Licenses/AttachToExistingWebsite", Method.POST)
                { RequestFormat = DataFormat.Json, Timeout = 300000 };
            request.AddBody(credentials);
            var response = ExecuteRequest(request);
            // The body is a JSON string, so deserializing strips its quotes.
            return JsonConvert.DeserializeObject<string>(response.Content);
        }
    }
}
