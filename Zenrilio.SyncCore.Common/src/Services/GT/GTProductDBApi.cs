/*
 * Reads and writes settings in the fnx__Zenrilio table: the API key, which is stored only in
 * encrypted form through EncoderMarkII, and a sync status code. It also reads the desktop
 * program's version and type from the database's extended properties. Each method opens its own
 * connection from the supplied connection string and closes it when it returns.
 */
using Zenrilio.Core.Infrastructure.ClientVersion;
using Zenrilio.SyncCore.COMInterop;
using Zenrilio.SyncCore.Common.Interfaces;
using System.Data;
using System.Data.SqlClient;
using System.Text;


namespace Zenrilio.SyncCore.Common.Services.GT
{
    public class GTProductDBApi : IProductDBApi
    {
        public string GetApiKey(string connectionString)
        {
            var apiKey = string.Empty;
            var encodedKey = string.Empty;
            using (var connection = new SqlConnection(connectionString))
            {

                using (var cmd = new SqlCommand("SELECT TOP(1) mt_ApiKey FROM fnx__Zenrilio", connection))
                {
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


            }
            // An empty stored key is returned as an empty string without calling Decrypt.
            if (encodedKey.Length > 0)
            {
                apiKey = new EncoderMarkII().Decrypt(encodedKey);
            }
            return apiKey;
        }

        public void UpdateApiKey(string connectionString, string newApiKey)
        {
            // A null or empty new key is skipped entirely, so a stored key is never overwritten
            // with nothing.
            if (!string.IsNullOrEmpty(newApiKey))
            {
                var encodedApiKey = new EncoderMarkII().Encrypt(newApiKey);
                using (var connection = new SqlConnection(connectionString))
                {
                    using (var cmd = new SqlCommand())
                    {
                        cmd.Connection = connection;
                        // There is no WHERE clause, so every row gets the same encrypted value.
                        // The TOP(1) read in GetApiKey therefore returns it whichever row comes
                        // first.
                        cmd.CommandText = "UPDATE fnx__Zenrilio SET mt_ApiKey = @NewApiKey";
                        cmd.Parameters.Add("@NewApiKey", SqlDbType.NVarChar).Value = encodedApiKey;
                        connection.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        public void UpdateSyncStatus(string connectionString, int status)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                using (var cmd = new SqlCommand())
                {
                    cmd.Connection = connection;
                    cmd.CommandText = "UPDATE fnx__Zenrilio SET mt_SyncState = @NewStatus";
                    // The parameter is TinyInt, so a status outside 0–255 fails when the command
                    // runs.
                    cmd.Parameters.Add("@NewStatus", SqlDbType.TinyInt).Value = status;
                    connection.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public ClientVersion GetDesktopApplicationVersion(string connectionString)
        {
            // If no 'wer' property exists, this default version is returned, still subject to the
            // client-type check below.
            var result = new ClientVersion(ClientType.InsertGT);
            using (var connection = new SqlConnection(connectionString))
            {
                using (var cmd = new SqlCommand("SELECT TOP 1 value FROM fn_listextendedproperty(NULL,NULL,NULL,NULL,NULL,NULL,NULL) WHERE name = 'wer'", connection))
                {
                    connection.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            result = new ClientVersion(reader.GetString(0), ClientType.InsertGT);
                        }
                    }
                }
                // This second query reuses the open connection after the first reader has been
                // disposed. Only a value of exactly "true" switches the client type to
                // InsertHandel; any other value, or no row, keeps InsertGT.
                using (var cmd = new SqlCommand("SELECT TOP 1 value FROM fn_listextendedproperty(NULL,NULL,NULL,NULL,NULL,NULL,NULL) WHERE name = 'inspdmQuattro'", connection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            reader.Read();
                            var value = reader[0].ToString();
                            reader.Close();
                            if (!string.IsNullOrEmpty(value) && value == "true")
                            {
                                result.ClientType = ClientType.InsertHandel;
                            }
                        }
                    }
                }
            }
            return result;
        }

    }
}
