/*
 * Creates a SqlConnection from the sync launch arguments.
 */
namespace Zenrilio.Sync.App
{
    using System.Data.SqlClient;
    using SyncCore.Common.ServiceArguments;

    public interface IDatabaseConnectionCreator
    {
        SqlConnection CreateConnection(SyncLaunchArgs syncLaunchArgs);
    }
}
