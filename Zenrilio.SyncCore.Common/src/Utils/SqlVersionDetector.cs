/*
 * Inspects the SQL Server instance described by ServiceArgs. It checks whether a connection opens
 * and reads the major product version. For version 11 and later with integrated security, it adds
 * the localized LocalSystem account to the sysadmin server role. CheckVersion caches the major
 * version in _sqlVersionNum, and Fix2012 reads that cache, calling CheckVersion first when the
 * value is still 0. Some errors are logged and turned into false or null; others propagate.
 */
using Zenrilio.Core.Infrastructure.ExtensionMethods;
using Zenrilio.SyncCore.Common.ServiceArguments;
using log4net;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
namespace Zenrilio.SyncCore.Common.Utils
{
    public sealed class SqlVersionDetector
    {
        /// <summary>
        /// The same requirement applies to LogExtendedExceptionInfo: construction fails if the
        /// setting is missing or not an integer.
        /// </summary>
        private bool _extendedLogging = int.Parse(ConfigurationManager.AppSettings["LogExtendedExceptionInfo"]) != 0;
        private static readonly ILog Log = LogManager.GetLogger(typeof(SqlVersionDetector));

        private const string ProductVersionQuery = "Select SERVERPROPERTY('productversion')";
        private const string AddSYSTEMRole = "ALTER SERVER ROLE [sysadmin] ADD MEMBER [NT AUTHORITY\\SYSTEM]";
        private const string AddLocalizableSYSTEMRole = "ALTER SERVER ROLE [sysadmin] ADD MEMBER [{0}]";

        /// <summary>
        /// Maps the major number from productversion to the release year; majors not listed get the
        /// fallback text in CheckVersion.
        /// </summary>
        private static readonly IDictionary<int, int> SqlServerVersions = new Dictionary<int, int>()
        {
            { 8, 2000 }, { 9, 2005 }, { 10, 2008 }, { 11, 2012 }, { 12, 2014 },
        };

        /// <summary>
        /// 0 means the version is not yet known; only a successful parse in CheckVersion changes
        /// it, so a failed check leaves it 0 and the next Fix2012 retries.
        /// </summary>
        private int _sqlVersionNum = 0;

        /// <summary>
        /// Returns true when a connection opens. Only SqlException gives false, so a malformed
        /// connection string, for instance, throws from the SqlConnection constructor to the
        /// caller.
        /// </summary>
        public bool CheckIfServerExists(ServiceArgs serviceArgs)
        {
            if (serviceArgs == null)
                throw new ArgumentNullException("serviceArgs");

            var connectionString = serviceArgs.GetConnectionString();

            try
            {
                using (var conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    conn.Close();
                    return true;
                }
            }
            catch (SqlException sqlEx)
            {
                Log.Error("Błąd połączenia z bazą danych.");
                Log.LogException(sqlEx, _extendedLogging); // Logowanie wyjatku roszerzone
               
                return false;
            }
        }

        /// <summary>
        /// Returns the scalar from the productversion query as a string; a non-string result such
        /// as DBNull becomes null. Failures to open the connection are not caught here, and query
        /// failures are logged and rethrown.
        /// </summary>
        private string GetVersion(ServiceArgs serviceArgs)
        {
            if (serviceArgs == null)
                throw new ArgumentNullException("serviceArgs");

            var result = string.Empty;
            
            using (var conn = new SqlConnection(serviceArgs.GetConnectionString()))
            {
                conn.Open();

                using (SqlCommand cmd = conn.CreateCommand())
                {
                    cmd.Connection = conn;

                    try
                    {
                        cmd.CommandText = ProductVersionQuery;
                        cmd.CommandType = CommandType.Text;

                        object versionNumber = cmd.ExecuteScalar();
                        result = versionNumber as string;
                    }
                    catch (SqlException sqlEx)
                    {
                        // Logowanie wyjatku roszerzone
                        Log.LogException(sqlEx, _extendedLogging);
                        Log.Error("Błąd podczas pobierania wersji bazy danych z bazy");
                        throw;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Pobiera numer wersji silnika SQL i na podstawie niego ustala, która wersja jest zainstalowana.
        /// </summary>
        /// <returns></returns>
        public string CheckVersion(ServiceArgs serviceArgs)
        {
            if (serviceArgs == null)
                throw new ArgumentNullException("serviceArgs");

            try
            {
                Log.Info("Sprawdzanie wersji serwera SQL");
                var productVersion = this.GetVersion(serviceArgs);
                Log.Info(string.Format(CultureInfo.InvariantCulture, "Używana wersja to {0}", productVersion));

                // Takes the text before the first dot: a result of 11.x.y.z gives 11, which is
                // stored in _sqlVersionNum and maps to "2012". A result of 13 would be stored but
                // return "nieznana". A null productVersion throws here and is caught below.
                var majorVersion = productVersion.Split('.').FirstOrDefault();
                int majorVersionInt = int.Parse(majorVersion, CultureInfo.InvariantCulture);
                _sqlVersionNum = majorVersionInt;

                var serverVersion = SqlServerVersions.ContainsKey(majorVersionInt)
                                    ? SqlServerVersions[majorVersionInt].ToString()
                                    : "nieznana";

                Log.Info("Używana instancja " + serverVersion);

                return serverVersion;
            }
            catch (Exception ex)
            {
                // Logowanie wyjatku roszerzone
                Log.LogException(ex, _extendedLogging);
                Log.Error("Błąd podczas ustawiania wersji instancji SQL");
                // Any failure, a failed connection included, returns null and leaves
                // _sqlVersionNum as it was.
                return null;
            }
        }

        /// <summary>
        /// Does nothing when the version stays unknown (0), is below 11, or IntegratedSecurity is
        /// off. Otherwise it grants sysadmin to the local SYSTEM account over the configured
        /// connection, which requires a login allowed to alter that role.
        /// </summary>
        public void Fix2012(ServiceArgs serviceArgs)
        {
            if (serviceArgs == null)
                throw new ArgumentNullException("serviceArgs");

            /* SQL 2012 MSI bug bypass: (makes Usługa-Sync to run under User) */
            if (_sqlVersionNum == 0) this.CheckVersion(serviceArgs);

            // Covers 11 and every later major, including majors missing from SqlServerVersions.
            if (_sqlVersionNum < 11) return;

            // Allow setting it to SYSTEM for sql 2012+ (see https://social.msdn.microsoft.com/Forums/sqlserver/en-US/50de2808-7398-4012-a1c6-24e87b4e08db/sql-2012-blocks-grants-for-ntauthoritysystem?forum=sqlsecurity):
            if (!serviceArgs.IntegratedSecurity) return; // only if integrated security is enabled, because we are adding "NT AUTHORITY\SYSTEM" account to sysadmin

            try
            {
                // Localization-fix:
                var systemSid = new SecurityIdentifier("S-1-5-18");
                // S-1-5-18 is the well-known LocalSystem SID, and translating it gives the account
                // name in the OS language, such as NT AUTHORITY\SYSTEM on English Windows. A
                // translation failure is not a SqlException, so it propagates.
                var user = (NTAccount)systemSid.Translate(typeof(NTAccount));
                var localizedSYSTEMRoleName = user.Value;  

                using (var conn = new SqlConnection(serviceArgs.GetConnectionString()))
                {
                    conn.Open();

                    using (SqlCommand cmd = conn.CreateCommand())
                    {
                        cmd.Connection = conn;

                        // Closing brackets are doubled so the name stays inside the bracketed
                        // identifier of the formatted ALTER SERVER ROLE statement.
                        cmd.CommandText = string.Format(CultureInfo.InvariantCulture, AddLocalizableSYSTEMRole, localizedSYSTEMRoleName.Replace("]", "]]"));
                        cmd.CommandType = CommandType.Text;

                        cmd.ExecuteScalar();
                    }

                    conn.Close();
                }
            }
            catch (SqlException sqlEx)
            {
                // Logowanie wyjatku roszerzone
                Log.LogException(sqlEx, _extendedLogging);
                // SQL errors, for example a login without permission to alter the role, are logged
                // and swallowed, so the caller gets no indication of failure.
                Log.Error("Błąd podczas pobierania wersji bazy danych z bazy");
            }
        }
    }
}
