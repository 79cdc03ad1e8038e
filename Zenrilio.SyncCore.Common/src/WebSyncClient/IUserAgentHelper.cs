/*
 * Contract with one method that supplies a user-agent string to callers.
 */
namespace Zenrilio.SyncCore.Common.WebSyncClient
{
    public interface IUserAgentHelper
    {
        string GetUserAgent();
    }
}
