/*
 * Builds a user agent from a fixed product token, a slash and the entry assembly's four-part
 * version, for example token/1.2.3.4.
 */
using Zenrilio.SyncCore.Common.WebSyncClient;
using System.Globalization;
using System.Reflection;

namespace Zenrilio.Sync.App.AutoUpdate
{
    public sealed class UpdateUserAgentHelper : IUserAgentHelper
    {
        public string GetUserAgent()
        {
            return string.Format(CultureInfo.InvariantCulture, "SynchroTorrorex/{0}", Assembly.GetEntryAssembly().GetName().Version);
        }
    }
}
