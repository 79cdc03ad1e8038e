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

        private bool RunInTransaction(Action<SqlCommand> work)
        {
            using (SqlConnection sqlCon = new SqlConnection(_serviceArgs.GetConnectionString()))
            {
                sqlCon.Open();

                SqlTransaction transaction = sqlCon.BeginTransaction();
                try
                {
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
                    ExceptionUtilities.LogException(Log, ex, true);
                    transaction.Rollback();
                    return false;
                }
            }
        }
    }
}
