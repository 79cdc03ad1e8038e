/*
 * Opens a SQL Server connection from the launch arguments and logs the target with the password
 * stripped from the connection string. On failure it logs the exception, with extended detail if
 * the settings service enables it, and disposes any partly built connection. It then rethrows as
 * an exception flagged to always be shown to the user.
 */
using Zenrilio.Core.Infrastructure.ExtensionMethods;
using Zenrilio.SyncCore.Common.Services;
using Zenrilio.Sync.App.CustomExceptions;
using Zenrilio.SyncCore.Common.ServiceArguments;
using log4net;
using System;
using System.Data.SqlClient;
using System.Globalization;

namespace Zenrilio.Sync.App {
    public sealed class DatabaseConnectionCreator : IDatabaseConnectionCreator {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DatabaseConnectionCreator));
        private readonly ISyncAppSettingsService _syncAppSettingsService;

        public DatabaseConnectionCreator(ISyncAppSettingsService syncAppSettingsService) {
            if (syncAppSettingsService == null) {
                throw new ArgumentNullException("syncAppSettingsService");
            }
            _syncAppSettingsService = syncAppSettingsService;
        }

        /// <summary>
        /// On success the caller receives an already opened connection and is responsible for
        /// disposing it.
        /// </summary>
        public SqlConnection CreateConnection(SyncLaunchArgs syncLaunchArgs) {
            if (syncLaunchArgs == null) {
                throw new ArgumentNullException("syncLaunchArgs");
            }

            Log.InfoFormat(CultureInfo.InvariantCulture, "Próba połączenia z bazą danych. ConnectionString: {0}", syncLaunchArgs.GetConnectionStringWithoutPassword());

            SqlConnection sqlConnection = null;
            try {
                sqlConnection = new SqlConnection(syncLaunchArgs.GetConnectionString());
                sqlConnection.Open();
                return sqlConnection;

            } catch (Exception exception) {
                Log.LogException(exception, _syncAppSettingsService.ExtendedLogging);
                // The null-conditional covers a constructor failure, such as a malformed
                // connection string, which leaves sqlConnection null.
                sqlConnection?.Dispose();
                // Only the password-free connection string goes into the message, and the original
                // exception is kept as the inner exception.
                throw new CannotCreateDatabaseConnectionException(string.Format(CultureInfo.InvariantCulture, "Nie można połączyć się z bazą danych. ConnectionString: {0}", syncLaunchArgs.GetConnectionStringWithoutPassword()), ShowErrorInfoToUser.Always, exception);
            }
        }
    }
}
