/*
 * Reads and writes the API key and the sync status in the Torrorex_UstawieniaSynchronizacji
 * settings table, keeping the key only in encrypted form through EncoderMarkII. It also reads the
 * installed program version from InsLauncher.InstalledProducts. Each method opens its own
 * connection from the supplied string and closes it when it returns.
 */
using Zenrilio.Core.Infrastructure.ClientVersion;
using Zenrilio.SyncCore.COMInterop;
using Zenrilio.SyncCore.Common.Interfaces;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace Zenrilio.SyncCore.Common.Services.Nexo
{
    public class NexoProductDBApi : IProductDBApi
    {
        public string GetApiKey(string connectionString)
        {
            var apiKey = string.Empty;
            var encodedKey = string.Empty;
            using (var connection = new SqlConnection(connectionString))
            {
                var cmd = new SqlCommand("SELECT TOP(1) ApiKey FROM ModelDanychContainer.Torrorex_UstawieniaSynchronizacji", connection);
                connection.Open();
                using (var reader = cmd.ExecuteReader())
                {
                    // A NULL key column, as before any key was saved, leaves the key empty.
                    if (reader.Read() && !reader.IsDBNull(0))
                    {
                        encodedKey = reader.GetString(0);
                    }
                }
            }
            // An empty stored key skips Decrypt and is returned as an empty string.
            if (encodedKey.Length > 0)
            {
                apiKey = new EncoderMarkII().Decrypt(encodedKey);
            }
            return apiKey;
        }

        public void UpdateApiKey(string connectionString, string newApiKey)
        {
            // A null or empty key leaves the stored value unchanged.
            if (!string.IsNullOrEmpty(newApiKey))
            {
                var encodedApiKey = new EncoderMarkII().Encrypt(newApiKey);
                using (var connection = new SqlConnection(connectionString))
                {
                    // There is no WHERE clause, so every settings row gets the same encrypted key,
                    // while GetApiKey reads only one of them.
                    var cmd = new SqlCommand
                    {
                        Connection = connection,
                        CommandText = "UPDATE ModelDanychContainer.Torrorex_UstawieniaSynchronizacji SET ApiKey = @NewApiKey"
                    };
                    cmd.Parameters.Add("@NewApiKey", SqlDbType.NVarChar).Value = encodedApiKey;
                    connection.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public void UpdateSyncStatus(string connectionString, int status)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                var cmd = new SqlCommand
                {
                    Connection = connection,
                    CommandText = "UPDATE ModelDanychContainer.Torrorex_UstawieniaSynchronizacji SET StanSynchronizacji = @NewStatus"
                };
                // The parameter is TinyInt, so a status outside 0–255 fails when the command runs.
                cmd.Parameters.Add("@NewStatus", SqlDbType.TinyInt).Value = status;
                connection.Open();
                cmd.ExecuteNonQuery();
            }
        }

        public ClientVersion GetDesktopApplicationVersion(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                using (var command = new SqlCommand(@"
SELECT CONVERT(NVARCHAR(max), [VersionMajor]) + '.' + CONVERT(NVARCHAR(max), [VersionMinor]) + '.' + CONVERT(NVARCHAR(max), [VersionBuild]) + '.' + CONVERT(NVARCHAR(max), [VersionRevision]) AS [Version]
FROM [InsLauncher].[InstalledProducts]
WHERE [Name] = N'Nexo'", connection))
                {
                    connection.Open();
                    // With no matching row, ExecuteScalar returns null, so ClientVersion receives
                    // a null string.
                    return new ClientVersion((string)command.ExecuteScalar(), ClientType.InsertNexo);
                }
            }
        }
    }
}
