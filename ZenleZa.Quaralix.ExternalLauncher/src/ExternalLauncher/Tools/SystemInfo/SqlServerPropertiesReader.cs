/*
 * Reads and caches SQL Server instance properties. The first request on an instance checks the
 * process-wide cache. On a miss it runs a single SERVERPROPERTY query, then stores the result both
 * in the instance field and in the shared cache. Later calls return the stored object without
 * touching the server.
 */
using Microsoft.Data.SqlClient;
using System;

namespace ZenleZa.Quaralix.ExternalLauncher.Tools.SystemInfo
{
    public class SqlServerPropertiesReader : ISqlServerPropertiesReader
    {
        private readonly string _connectionString;
        /// <summary>
        /// Null until the first request, then reused for the lifetime of this reader.
        /// </summary>
        private SqlServerProperties _serverConfiguration;

        public SqlServerPropertiesReader(string connectionString)
        {
            ArgumentException.ThrowIfNullOrEmpty(connectionString);
            _connectionString = connectionString;
        }

        public Version GetProductVersion()
        {
            // Passing null makes the reader open its own connection if the properties are not
            // cached yet.
            EnsureServerConfigurationRead(null);

            return _serverConfiguration.ProductVersion;
        }

        public SqlServerProperties GetSqlServerProperties(SqlCommand command)
        {
            EnsureServerConfigurationRead(command);

            return _serverConfiguration;
        }

        private void EnsureServerConfigurationRead(SqlCommand command)
        {
            // The per-instance field is checked before the shared cache, and a cache hit skips the
            // query entirely.
            if (_serverConfiguration is null)
            {
                if (SqlServerPropertiesCache.TryGet(_connectionString, out var cachedServerConfiguration))
                {
                    _serverConfiguration = cachedServerConfiguration;
                    return;
                }

                _serverConfiguration = QuerySqlServerProperties(command);
                SqlServerPropertiesCache.Add(_connectionString, _serverConfiguration);
            }
        }

        private SqlServerProperties QuerySqlServerProperties(SqlCommand command)
        {
            SqlConnection connection = null;

            if (command == null)
            {
                connection = CreateConnection();
                connection?.Open();
                command = connection.CreateCommand();
            }

            // The using blocks dispose both the created connection and the command, including a
            // command supplied by the caller. On a cache miss the caller's command must not be
            // reused afterwards.
            using (connection)
            using (command)
            {
                // One row with five columns, read by ordinal below, so their order here must match
                // the reads.
                command.CommandText =
                    "SELECT SERVERPROPERTY('ProductVersion'),SERVERPROPERTY('IsFullTextInstalled'),SERVERPROPERTY('FilestreamEffectiveLevel'),SERVERPROPERTY('Edition'),SERVERPROPERTY('EditionID')";
                using (SqlDataReader r = command.ExecuteReader())
                {
                    r.Read();
                    var productVersionText = r.IsDBNull(0) ? null : r.GetString(0);
                    int? isFullTextInstalled = r.IsDBNull(1) ? null : r.GetInt32(1);
                    int? filestreamEffectiveLevel = r.IsDBNull(2) ? null : r.GetInt32(2);
                    var editionName = r.IsDBNull(3) ? null : r.GetString(3);
                    // Convert.ToInt64 accepts whatever integer type the value comes back as.
                    long? editionId = r.IsDBNull(4) ? null : Convert.ToInt64(r.GetValue(4));

                    return CreatePropertiesObject(productVersionText,
                        isFullTextInstalled,
                        filestreamEffectiveLevel,
                        editionName,
                        editionId);
                }
            }
        }

        /// <summary>
        /// Maps raw query values onto a SqlServerProperties object. Unparseable or missing text
        /// leaves the version at the sentinel, which makes IsBackupCompressionSupported throw. Full
        /// text is true only for 1, and filestream is available for any level above 0. A null
        /// edition name becomes empty, and a null edition id keeps NoneEditionId.
        /// </summary>
        private static SqlServerProperties CreatePropertiesObject(string productVersionText,
            int? isFullTextInstalled,
            int? filestreamEffectiveLevel,
            string editionName,
            long? editionId)
        {
            var result = new SqlServerProperties();

            if (string.IsNullOrEmpty(productVersionText) || !Version.TryParse(productVersionText, out var productVersion))
            {
                result.ProductVersion = SqlServerProperties.NoneProductVersion;
            }
            else
            {
                result.ProductVersion = productVersion;
            }

            if (isFullTextInstalled.HasValue)
                result.IsFullTextInstalled = isFullTextInstalled.Value == 1;

            if (filestreamEffectiveLevel.HasValue)
                result.IsFilestreamAvailable = filestreamEffectiveLevel.Value > 0;

            result.EditionName = editionName ?? string.Empty;

            if (editionId.HasValue)
                result.EditionId = (SqlServerEdition)editionId.Value;

            return result;
        }

        private SqlConnection CreateConnection()
        {
            return new SqlConnection(_connectionString);
        }
    }
}
