using System;
using System.Data.SqlClient;
using Zenrilio.ConnectorAPI;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using log4net;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {

        public SynchronizationStateEnumAPI GetSynchroStatus()
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Reads the first fnx__Zenrilio row and then looks its state up again by mt_Id on a
            // second connection. If the table is empty, FirstOrDefault yields null and reading
            // mt_Id fails.
            var sqlCon = Simple.Data.Database.OpenConnection(_serviceArgs.GetConnectionString());
            int synchronizationId = (int)sqlCon.fnx__Zenrilio.All().FirstOrDefault().mt_Id;
            byte synchroState = (byte)Simple.Data.Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx__Zenrilio.FindBymt_Id(synchronizationId).mt_SyncState;

            // The stored byte is cast straight to the enum, so the database values must match the
            // enum's numbering.
            return (SynchronizationStateEnumAPI)synchroState;
        }


        public bool SimpleRecovery()
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            Log.Info("Proste odzyskiwanie");
            return RunInTransaction(RefillData);
        }

        public bool Fillout()
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Data counts as present only when fnx_MagazynSynch has a first row with a non-null
            // mt_Id. An empty table or a null mt_Id falls through to a full refill.
            var magazyn = Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx_MagazynSynch.All().FirstOrDefault();
            if (magazyn != null)
            {
                int? magazynId = magazyn.mt_Id;
                if (magazynId != null)
                {
                    Log.Info("Fillout - dane istnieją");
                    return true;
                }
            }

            Log.Info("Fillout - dane nie istnieją, wypełnianie danymi");
            // This is the same remove-then-fill sequence that SimpleRecovery runs, inside one
            // transaction.
            return RunInTransaction(RefillData);
        }

        /// <summary>
        /// RemoveData and FillData get the command that carries the transaction, so deleting and refilling commit or
        /// roll back together. ProcessPaymentMethods gets no command, so its work is not shown to be part of it.
        /// </summary>
        private void RefillData(SqlCommand cmd)
        {
            RemoveData(cmd, false);
            ProcessPaymentMethods();
            FillData(cmd);
        }
    }
}
