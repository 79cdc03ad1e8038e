using System;
using System.Data.SqlClient;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        /// <summary>
        /// Zakłada od nowa wyzwalacze śledzące zmiany w tabelach programu GT (istniejące są najpierw usuwane).
        /// </summary>
        public bool ProcessTracking()
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            Log.Info("Włączanie śledzenia zmian");
            return RunInTransaction(cmd =>
            {
                DisableTriggers(cmd);
                EnableTriggers(cmd);
            });
        }

        /// <summary>
        /// Usuwa wyzwalacze i wszystkie dane synchronizacji, razem z wierszem ustawień fnx__Zenrilio.
        /// </summary>
        public bool ClearLocalDB()
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            Log.Info("Czyszczenie lokalnej bazy synchronizacji");
            return RunInTransaction(cmd =>
            {
                DisableTriggers(cmd);
                RemoveData(cmd, true);
            });
        }

        /// <summary>
        /// Runs the work with a command on one transaction of a new connection: committed when it succeeds, rolled back
        /// (and logged) when it fails.
        /// </summary>
        private bool RunInTransaction(Action<SqlCommand> work)
        {
            using (SqlConnection sqlCon = new SqlConnection(_serviceArgs.GetConnectionString()))
            {
                sqlCon.Open();

                SqlTransaction transaction = sqlCon.BeginTransaction();
                try
                {
                    // These session options are set on the same connection before any data
                    // statements run.
                    SqlCommand cmd = new SqlCommand("SET ANSI_NULLS ON", sqlCon);
                    cmd.Transaction = transaction;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "SET QUOTED_IDENTIFIER ON";
                    cmd.ExecuteNonQuery();

                    work(cmd);

                    transaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    // Failures are logged and reported through the false return value rather than
                    // rethrown.
                    ExceptionUtilities.LogException(Log, ex, true);
                    transaction.Rollback();
                    return false;
                }
            }
        }
    }
}
