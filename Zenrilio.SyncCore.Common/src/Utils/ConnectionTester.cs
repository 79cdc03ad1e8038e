/*
 * Opens and closes a SQL Server connection built from ServiceArgs to report whether the database
 * is reachable, writing the outcome to the console and the log.
 */
using Zenrilio.Core.Infrastructure.ExtensionMethods;
using Zenrilio.SyncCore.Common.ServiceArguments;
using System;
using System.Configuration;
using System.Data.SqlClient;
namespace Zenrilio.SyncCore.Common.Utils
{
    public static class ConnectionTester
    {
        /// <summary>
        /// Runs in the type initializer: the LogExtendedExceptionInfo app setting must exist and be
        /// an integer, otherwise int.Parse throws and the class cannot be used at all.
        /// </summary>
        private static bool _extendedLogging = int.Parse(ConfigurationManager.AppSettings["LogExtendedExceptionInfo"]) != 0;
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(ConnectionTester));
        public static bool TestDataBaseConnection(ServiceArgs serviceArgs)
        {

            var connectionString = serviceArgs.GetConnectionString();
            try
            {
                var conn = new SqlConnection(connectionString);
                conn.Open();
                conn.Close();
                // Clears the pool for this connection string, so the test leaves no pooled
                // connection behind.
                SqlConnection.ClearPool(conn);
                string text = "Polaczenie z bazą danych zakończone sukcesem";
                Console.WriteLine(text);
                Log.Warn(text);
                return true;
            }
            catch(Exception ex)
            {
                // Any exception, not only SqlException, yields false; GetConnectionString runs
                // before the try, so its failures reach the caller.
                string text = "Nie można uzyskać połączenia z bazą danych";
                Console.WriteLine(text);
                Log.LogException(ex, _extendedLogging);
                Log.Error(text);
                return false;
            }
           
        }
    }
}
