using Microsoft.Data.SqlClient;
using System;
using ZenleZa.Quaralix.ExternalLauncher.Tools.SystemInfo;

namespace ZenleZa.Quaralix.Backup
{
    /// <summary>
    /// Kopia zapasowa bazy SQL Server do pliku. Argumenty: connection string bazy, plik kopii,
    /// plik logu. Każdy krok trafia do logu; błąd jest logowany i daje kod 1.
    /// </summary>
    class Workflow
    {
        /// <summary>
        /// The three arguments come in a fixed order: database connection string, backup file, log
        /// file. The log exists only after the argument check passes.
        /// </summary>
        private readonly string _connectionString;
        private readonly string _backupFile;
        private readonly Log _log;

        public Workflow(string[] args)
        {
            // Any other argument count throws before a log is created, so the log file never
            // records this error. Only the caller sees it.
            if (args == null || args.Length != 3)
                throw new ArgumentException("Użycie: ZenleZa.Quaralix.Backup.exe <connection string bazy> <plik kopii> <plik logu>");

            _connectionString = args[0];
            _backupFile = args[1];
            _log = new Log(args[2]);
        }

        /// <summary>
        /// Returns 0 on success and 1 on any exception. No exception leaves this method, so the
        /// exit code and the log are the only signals.
        /// </summary>
        public int Run()
        {
            try
            {
                _log.LogWithTimestamp($"Kopia zapasowa do pliku {_backupFile} - start");
                // The database backed up is the Initial Catalog of the connection string, not the
                // login's default database.
                var database = new SqlConnectionStringBuilder(_connectionString).InitialCatalog;

                using (var connection = new SqlConnection(_connectionString))
                {
                    connection.Open();
                    _log.LogWithTimestamp($"Połączono z serwerem {connection.DataSource}, baza {database}");

                    // Properties are read on the connection that will run the backup, so
                    // compression is decided for that server.
                    var properties = new SqlServerPropertiesReader(_connectionString).GetSqlServerProperties(connection.CreateCommand());
                    var compression = properties.IsBackupCompressionSupported;
                    _log.LogWithTimestamp($"Serwer {properties.ProductVersion} ({properties.EditionName}), kompresja kopii: {(compression ? "tak" : "nie")}");

                    using (var command = connection.CreateCommand())
                    {
                        // 0 removes the command timeout. A large backup can run far longer than
                        // the default 30 seconds.
                        command.CommandTimeout = 0;
                        // Database name and file go in as parameters. Only the fixed WITH
                        // COMPRESSION clause is concatenated, and only when the server reports
                        // support, because a server without it rejects that option.
                        command.CommandText = "BACKUP DATABASE @Database TO DISK = @File" + (compression ? " WITH COMPRESSION" : string.Empty);
                        command.Parameters.AddWithValue("@Database", database);
                        command.Parameters.AddWithValue("@File", _backupFile);
                        // Blocks until the server finishes. The disk path is resolved on the SQL
                        // Server machine, not where this program runs.
                        command.ExecuteNonQuery();
                    }
                }

                _log.LogWithTimestamp($"Kopia zapasowa bazy {database} do pliku {_backupFile} - koniec");
                return 0;
            }
            catch (Exception ex)
            {
                // A bad connection string, an unreachable server and a failed backup all end here:
                // the exception is logged and the exit code is 1.
                _log.LogWithTimestamp("Kopia zapasowa nie powiodła się");
                _log.LogException(ex);
                return 1;
            }
        }
    }
}
