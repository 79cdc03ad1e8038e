/*
 * Builds a User-Agent string from the entry assembly's version plus the client type and version
 * that the database API reports for the connection string in the launch arguments.
 */
using System.Reflection;
using Zenrilio.Core.Infrastructure.ClientVersion;
using Zenrilio.SyncCore.Common.Interfaces;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{
	/// <summary>
	/// Builds the User-Agent so the server can tell connector and desktop application versions.
	/// </summary>
	public class UserAgentHelper : IUserAgentHelper
	{
		private readonly IProductDBApi _dbApi;
		private readonly IApplicationData _appData;

		public UserAgentHelper(IProductDBApi dbApi, IApplicationData applicationData)
		{
			_dbApi = dbApi;
			_appData = applicationData;
		}

		public string GetUserAgent()
		{
			// Queried on every call with nothing cached, so each User-Agent build costs a database
			// lookup.
			ClientVersion desktopVersion = _dbApi.GetDesktopApplicationVersion(_appData.LaunchArguments.GetConnectionString());
			// The result is the prefix, a slash, the entry assembly's version, then "(client
			// type/client version)" with no space before the parenthesis.
			return string.Format("SynchroTorrorex/{0}({1}/{2})", Assembly.GetEntryAssembly().GetName().Version, desktopVersion.ClientType, desktopVersion.Version);
		}
	}
}
