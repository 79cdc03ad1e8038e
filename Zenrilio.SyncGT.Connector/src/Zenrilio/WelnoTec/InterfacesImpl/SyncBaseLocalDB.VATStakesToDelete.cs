/*
 * Returns the multi-store ids of VAT rate rows from the local sync table that sit in state 3 and
 * have changed since their last sync. The method opens a Simple.Data dynamic connection, filters
 * the table and copies the ids into a list. Errors are logged rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        #region StawkaVAT

        public IList<int> GetVATStakesToDelete(DateTime syncTime)
        {
            Zenrilio.SyncGT.Connector.Security.SecurityVerifier.VerifyAccess(_initializationPassed);
            List<int> vatStakesToDelete = new List<int>();
            try
            {
                dynamic fnxDb = Database.OpenConnection(_serviceArgs.GetConnectionString());
                // A row qualifies when its last sync date is null or not after its last change
                // date, its state id is 3 and its multi-store id is set; only that id column is
                // selected.
                dynamic synch = fnxDb.fnx_StawkaVatSynch.FindAll(
                    (fnxDb.fnx_StawkaVatSynch.mt_LastSynchDate == null ||
                     fnxDb.fnx_StawkaVatSynch.mt_LastSynchDate <= fnxDb.fnx_StawkaVatSynch.mt_LastChangeDate) &&
                    fnxDb.fnx_StawkaVatSynch.mt_StateId == 3 &&
                    fnxDb.fnx_StawkaVatSynch.mt_MultiStoreId != null)
                    .Select(fnxDb.fnx_StawkaVatSynch.mt_MultiStoreId);
                // The query runs as this loop enumerates it.
                foreach (var row in synch)
                    vatStakesToDelete.Add(row.mt_MultiStoreId);
                if (vatStakesToDelete.Count() > 0)
                    Log.Info("      Liczba stawek VAT do usunięcia: " + vatStakesToDelete.Count());
            }
            catch (Exception ex)
            {
                Zenrilio.WelnoTec.ExtensionMethods.ExceptionUtilities.LogException(Log, ex, true);
            }
            // After a caught exception this may be empty or partial, but it is never null.
            return vatStakesToDelete;
        }
        #endregion
    }
}
