/*
 * Gets a user password for the launch arguments; the flag marks a retry after a wrong password.
 */
namespace Zenrilio.Sync.App
{
    using SyncCore.Common.ServiceArguments;

    public interface ISubiektPasswordGetter
    {
        void GetSubiektUserPassword(SyncLaunchArgs zenrilioSyncArgs, bool afterWrongPassword);
    }
}
