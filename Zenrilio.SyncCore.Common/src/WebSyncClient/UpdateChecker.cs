using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.Core.Infrastructure.ExtensionMethods;
using Zenrilio.SyncCore.Common.Exceptions;
using Zenrilio.SyncCore.Common.Utils;

using log4net;

using Newtonsoft.Json;

using RestSharp;

using System;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{
    public sealed class UpdateChecker : BaseSyncClient, IUpdateChecker
    {
        private const string CHECK_UPDATE_ADDRESS = "SyncHighLevel/CheckForUpdate";

        private static readonly ILog Log = LogManager.GetLogger(typeof(UpdateChecker));

        public UpdateChecker(string baseUrl, IUserAgentHelper userAgentHelper) : base(baseUrl, userAgentHelper) { }

        public UpdateInfoDto CheckForUpdate(Version currentVersion)
        {
            if (currentVersion == null) { throw new ArgumentNullException("currentVersion"); }
            var request = new RestRequest(CHECK_UPDATE_ADDRESS, Method.GET);
            request.AddParameter("currentVersion", currentVersion.ToString(4), ParameterType.QueryString);

            try
            {
                var result = ExecuteRequest(request);
                return JsonConvert.DeserializeObject<UpdateInfoDto>(result.Content, GetSerializerSettings());
            }
            catch (SyncApiException e)
            {
                Log.LogException(e, true);
            }
            catch (SyncApiForbiddenException e)
            {
                Log.LogException(e, true);
            }
            return new UpdateInfoDto(false, new Version(0, 0, 0, 0), string.Empty);
        }

        /// <summary>
        /// VersionConverter lets Newtonsoft read version strings into Version-typed members of the
        /// reply.
        /// </summary>
        private JsonSerializerSettings GetSerializerSettings() { return new JsonSerializerSettings() { Converters = { new VersionConverter() } }; }
    }
}
