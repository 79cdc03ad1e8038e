using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using Zenrilio.Core.Infrastructure.ExtensionMethods;
using log4net;

namespace Zenrilio.SyncCore.Common.Utils
{
    /// <summary>
    /// Executes sqlScripts on the database.
    /// </summary>
    public sealed class SqlExecutor : IDisposable
    {
        /// <summary>
        /// Gets or sets the sql connection.
        /// </summary>
        /// <value>
        /// The sql connection.
        /// </value>
        private SqlConnection Connection { get; set; }

        /// <summary>
        /// Gets or sets the sql writer.
        /// </summary>
        /// <value>
        /// The writer.
        /// </value>
        public StreamWriterWrapper Writer { get; set; }

        /// <summary>
        /// The log
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(SqlExecutor));

        /// <summary>
        /// Indicates whether logging additional exception info is on or not
        /// </summary>
        private readonly bool _extendedLogging = int.Parse(ConfigurationManager.AppSettings["LogExtendedExceptionInfo"]) != 0;

        /// <summary>
        /// True when the caller supplied the connection; the caller keeps ownership, and Dispose
        /// neither closes nor clears it.
        /// </summary>
        private readonly bool _externalConnection;
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlExecutor"/> class.
        /// </summary>
        /// <param name="sqlConnectionString">The sql connection string.</param>
        public SqlExecutor(string sqlConnectionString)
        {
            Writer = StreamWriterWrapper.Instance;
            _externalConnection = false;

            // This executor owns the connection and opens it at once, so a bad connection string
            // or unreachable server fails here in the constructor; only Dispose closes it.
            Connection = new SqlConnection(sqlConnectionString);
            Connection.Open();
        }

        /// <summary>
        /// Runs only if Dispose was never called; it touches no managed objects, so the connection
        /// is not closed here.
        /// </summary>
        ~SqlExecutor()
        {
            Dispose(false);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlExecutor" /> class.
        /// </summary>
        /// <param name="sqlConnection">The sql connection.</param>
        /// <exception cref="System.ArgumentNullException">sqlConnection</exception>
        public SqlExecutor(SqlConnection sqlConnection)
        {
            if (sqlConnection == null)
            {
                throw new ArgumentNullException("sqlConnection");   
            }

            Writer = StreamWriterWrapper.Instance;
            _externalConnection = true;

            Connection = sqlConnection;
        }

        /// <summary>
        /// Executes the specified script.
        /// </summary>
        /// <param name="script">The script.</param>
        /// <param name="transaction">The transaction.</param>
        public void Execute(string script, SqlTransaction transaction = null)
        {
            // A separator is CRLF and an upper-case GO (or GO;) standing alone up to whitespace or
            // the end, so GOTO or an identifier starting with GO is no separator; a CRLF after it
            // is consumed. Empty fragments, such as those from back-to-back separators, are
            // dropped.
            using (SqlCommand command = Connection.CreateCommand())
            {
                // For MSSQL command "GO" is used to separate different commands in the script.
                // To be able to execute whole script command text is split by "GO" and every fragment is run separately.
                var splittedScript = Regex.Split(script, @"\r\nGO;?(?:\r\n|(?!\S))").Where(part => part.Length > 0);

                // SqlClient requires a command on a connection with a pending local transaction to
                // carry that transaction, or execution throws; null leaves the command outside any
                // transaction.
                if (transaction != null)
                {
                    command.Transaction = transaction;
                }

                try
                {
                    command.CommandType = CommandType.Text;

                    // Batches run in order and the first failure stops the rest; without a
                    // transaction, batches already run stay applied.
                    foreach (var scriptPart in splittedScript)
                    {
                        command.CommandText = scriptPart;
                        command.ExecuteNonQuery();

                    }
                }
                catch(SqlException ex)
                {
                    Log.LogException(ex, _extendedLogging);
                    // The whole script is logged, not only the failing batch.
                    Log.Error(script);
                    Writer.WriteLine(ex.Message); // for installer
                    throw;
                }
            }
        }


        /// <summary>
        /// Gets the first column from first record as Int32.
        /// </summary>
        /// <param name="query">selecting query</param>
        /// <returns>result of a query</returns>
        public int GetCountFromQuery(string query)
        {
            int result = 0;

            using (SqlCommand command = Connection.CreateCommand())
            {
                try
                {
                    command.CommandText = query;
                    command.CommandType = CommandType.Text;
                    object count = command.ExecuteScalar();
                    // Only a boxed int is accepted. No rows (null), NULL (DBNull) or a wider type
                    // such as the bigint from COUNT_BIG all give 0, so 0 cannot tell an empty
                    // result from a real zero.
                    if (count is int)
                    {
                        result = (int) count;
                    }
                }
                catch(SqlException ex)
                {
                    if(Writer != null)
                    {
                        Writer.WriteLine(ex.Message); // for installer
                    }
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the first column from all of the records as a string[].
        /// </summary>
        /// <param name="query">selecting query</param>
        /// <returns>result of a query</returns>
        public IList<string> GetFirstColumnStringArrayFromQuery(string query)
        {
            List<string> result = new List<string>();

            using (SqlCommand command = Connection.CreateCommand())
            {
                try
                {
                    command.CommandText = query;
                    command.CommandType = CommandType.Text;
                    using (SqlDataReader roleNames = command.ExecuteReader())
                    {
                        while (roleNames.Read())
                        {
                            object value = roleNames.GetValue(0);
                            string role = value as string;

                            // NULL and non-string values are skipped, so the list can be shorter
                            // than the row count; no rows give an empty list.
                            if (role != null)
                            {
                                result.Add(role);
                            }
                        }
                    }
                }
                catch(SqlException ex)
                {
                    if(Writer != null)
                    {
                        Writer.WriteLine(ex.Message); // for installer
                    }
                    throw;
                }
                
            }

            return result;
        }

        /// <summary>
        /// Gets the first column from first record as string.
        /// </summary>
        /// <param name="query">selecting query</param>
        /// <returns>result of a query</returns>
        public string GetStringFromQuery(string query)
        {
            string result = string.Empty;

            using (SqlCommand command = Connection.CreateCommand())
            {
                try
                {
                    command.CommandText = query;
                    command.CommandType = CommandType.Text;
                    object scalar = command.ExecuteScalar();

                    // No rows, NULL or a non-string value all become null here and are returned as
                    // an empty string.
                    result = scalar as string;
                }
                catch (SqlException ex)
                {
                    if (Writer != null)
                    {
                        Writer.WriteLine(ex.Message); // for installer
                    }
                    throw;
                }
            }

            return result ?? string.Empty;
        }

        #region Dispose
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (!_externalConnection)
                    {
                        if (Connection != null)
                        {
                            Connection.Close();
                            // Empties the pool for this connection string, so its physical
                            // connections are released rather than kept idle.
                            SqlConnection.ClearPool(Connection);
                        }
                    }
                }
                _disposed = true;
            }
        }

        #endregion
    }
}
