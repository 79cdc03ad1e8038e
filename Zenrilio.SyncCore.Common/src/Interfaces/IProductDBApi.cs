/*
 * Every method takes the connection string on each call rather than holding one. The sync status
 * is passed as a raw int.
 */
using Zenrilio.Core.Infrastructure.ClientVersion;

namespace Zenrilio.SyncCore.Common.Interfaces
{
    public interface IProductDBApi
    {
        string GetApiKey(string connectionString);

        void UpdateApiKey(string connectionString, string newApiKey);

        void UpdateSyncStatus(string connectionString, int status);

        ClientVersion GetDesktopApplicationVersion(string connectionString);
    }
}
