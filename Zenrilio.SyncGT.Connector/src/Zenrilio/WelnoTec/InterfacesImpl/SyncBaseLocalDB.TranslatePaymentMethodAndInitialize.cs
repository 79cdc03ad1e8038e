/*
 * Maps payment method ids through a lookup table, checks whether registration may proceed from the
 * sync status, and reads the sync machine name, all behind a one-time initialization. Initialize
 * must run first: it checks that the calling assembly carries the same public key and that the
 * database version is high enough, and only then sets _initializationPassed and stores
 * _serviceArgs. The other public methods here check that flag and take their connection string
 * from _serviceArgs. Lookup failures are logged and turned into default results instead of being
 * thrown.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector;
using Zenrilio.SyncGT.Connector.Security;
using log4net;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {

        /// <summary>
        /// Finds the fnx_PlatnoscSynch row whose mt_MultistoreId equals zenrilioId and returns its
        /// mt_SubiektId; a missing row and a failed query both yield -1, so callers cannot tell
        /// them apart.
        /// </summary>
        public int TranslateDocumentPaymentMethodZenrilioToSubiekt(int zenrilioId)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            const int defaultMethod = -1;

            try
            {
                var paymentMethodRow = Database
                    .OpenConnection(_serviceArgs.GetConnectionString())
                    .fnx_PlatnoscSynch
                    .FindBymt_MultistoreId(zenrilioId);

                if (paymentMethodRow != null)
                {
                    return (int)paymentMethodRow.mt_SubiektId;
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, true);
                return defaultMethod;
            }

            return defaultMethod;
        }
        /// <summary>
        /// NoInlining keeps Initialize in its own stack frame, so GetCallingAssembly reports the
        /// assembly that called it rather than that caller's own caller.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Initialize(ServiceArgsDtoAPI serviceArgs)
        {
            // A key mismatch throws before any state is set, leaving the other methods refusing
            // access.
            var verification = SecurityVerifier.PublicKeysEqual(Assembly.GetExecutingAssembly(), Assembly.GetCallingAssembly());

            if (!verification)
            {
                throw new MethodAccessException("Assembly verification failed");
            }

            Log.Info("Weryfikacja assembly zakończona sukcesem");
            Log.Info(Assembly.GetExecutingAssembly().FullName);
            Log.Info(Assembly.GetCallingAssembly().FullName);

            // The flag is set only after the version check, so a failed check leaves the other
            // methods refusing access.
            VerifyDBVersion(serviceArgs);
            _initializationPassed = true;
            _serviceArgs = serviceArgs;
        }

        private void VerifyDBVersion(ServiceArgsDtoAPI serviceArgs)
        {
            long dbVersion = 0;
            // Dots are stripped and the digits read as one number, for example "1.2.3" becomes
            // 123; a string that does not parse throws here, outside the try below.
            long minVersion = Int64.Parse(_firstSupportedDBVersion.Replace(".", ""));

            using (SqlConnection sqlConnection = new SqlConnection(serviceArgs.GetConnectionString()))
            {
                // Reads the database-level extended property named 'wer', which holds the version
                // string.
                SqlCommand cmd = new SqlCommand("SELECT TOP 1 value FROM fn_listextendedproperty(NULL,NULL,NULL,NULL,NULL,NULL,NULL) WHERE name = 'wer'", sqlConnection);
                try
                {
                    sqlConnection.Open();
                    SqlDataReader sqlDataReader = cmd.ExecuteReader();
                    // If no row comes back, Read returns false and the indexer below throws; the
                    // catch logs it and the method ends in the version error.
                    sqlDataReader.Read();
                    string currentVersion = sqlDataReader[0].ToString();
                    // Keeps only the first five digits, so a stored "12.34.567" becomes "12345"
                    // and then 12345.
                    currentVersion = currentVersion.Replace(".", "").Substring(0, 5);
                    dbVersion = Int64.Parse(currentVersion);

                    Log.Info($"Używana wersja bazy danych: {dbVersion}");
                    Log.Info($"Najniższa dopuszczalna wersja bazy danych: {minVersion}");

                    if (dbVersion >= minVersion)
                    {
                        Log.Warn("Weryfikacja wersji bazy danych zakończona sukcesem. Używana wersja: " + currentVersion);
                        sqlDataReader.Close();
                        return;
                    }
                    // A version below the minimum falls through to the error logging and the
                    // exception after the using block.
                    sqlDataReader.Close();
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, true);
                }
            }

            Log.Error("Weryfikacja wersji bazy danych nie powiodła się.");
            Log.Error($"Używana wersja bazy danych: {dbVersion}");
            Log.Error($"Najniższa dopuszczalna wersja bazy danych: {minVersion}");

            // Every path except the successful return reaches this throw, including failures to
            // connect, read or parse.
            throw new InvalidOperationException("Invalid DB version");
        }

        /// <summary>
        /// Sprawdza poprawność synchronizacji danych niezbędnych do prawidłowego działania login w 
        /// HOSTED(Zenrilio), klienta Zenrilio i rejestracji użytkownika w Subiekcie.
        /// </summary>
        public bool IsRegistrationNecessaryDataSynchronized()
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            var status = this.GetSynchroStatus();
            // Only MainOpened and SecondaryDataIsSynchronized allow registration; every other
            // status, SecondaryOpened included, returns false.
            switch (status)
            {
                    //rejestracja powinna zadziałać bez przeszkód
                case SynchronizationStateEnumAPI.MainOpened:
                case SynchronizationStateEnumAPI.SecondaryDataIsSynchronized:
                    return true;
                    //brak zgody na rejestrację
                case SynchronizationStateEnumAPI.SecondaryOpened:
                default:
                    return false;
            }
        }

        public string GetSyncMachineName()
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            string syncHostCaption = "";
            try
            {
                // Uses the first row of fnx__Zenrilio; if the table is empty, reading
                // mt_SyncMachine from the null result fails, which the catch logs, and an empty
                // string is returned.
                var syncMachine = Database
                    .OpenConnection(_serviceArgs.GetConnectionString())
                    .fnx__Zenrilio
                    .All()
                    .FirstOrDefault()
                    .mt_SyncMachine;
                // A null or empty machine name leaves the result as the empty string.
                if (syncMachine != null && syncMachine.Length > 0)
                {
                    syncHostCaption = syncMachine;
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, true);
            }
            return syncHostCaption;
        }
    }
}
