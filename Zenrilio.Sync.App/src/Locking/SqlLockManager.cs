/*
 * Takes exclusive, session-owned application locks through SqlApplicationLock on one shared
 * connection.
 */
using System.Data.SqlClient;

namespace Zenrilio.Sync.App.Locking
{
    public class SqlLockManager : ISqlLockManager
    {
        private readonly SqlConnection _connection;

        public SqlLockManager(SqlConnection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// A true result means applicationLock holds a live lock that the caller must release. When
        /// the constructor throws, applicationLock stays null, the finally block releases nothing,
        /// and the exception reaches the caller.
        /// </summary>
        public bool TryAcquireLock(string resourceId, out SqlApplicationLock applicationLock)
        {
            applicationLock = null;
            bool succeeded = false;
            try
            {
                applicationLock = new SqlApplicationLock(_connection, resourceId, "exclusive", "session");
                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                {
                    if (applicationLock != null)
                        applicationLock.Release();
                }
            }
            return succeeded;
        }
    }
}
