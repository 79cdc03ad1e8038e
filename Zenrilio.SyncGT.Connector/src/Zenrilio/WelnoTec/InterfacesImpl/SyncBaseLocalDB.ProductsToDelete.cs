/*
 * Collects the multi-store ids of GT products whose records are flagged for deletion and have
 * changed since their last sync, so the local sync database can remove them. The ids are read
 * directly from the GT database, logged as a count, and returned as a list.
 */
using Zenrilio.ConnectorAPI;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector;
using Zenrilio.SyncGT.Connector.Security;
using log4net;
using Simple.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        #region ISyncBaseLocalDB_V8

        /// <summary>
        ///     Pobiera listę id produktów do usunięcia
        /// </summary>
        /// <returns>Lista id produktów (z tabeli fnx_TowarSynch) do usunięcia z bazy syncBaseLocal</returns>
        public IList<int> GetProductsToDelete(DateTime syncTime)
        {
            // The access check sits outside the try block, so anything it throws reaches the
            // caller instead of being logged.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var result = new List<int>();
            try
            {
                var gtReadDb = Database.OpenConnection(_serviceArgs.GetConnectionString()); //Odczyt z bazy GT bez względu na otwartą firmę

                // A row qualifies when it was never synced or its sync date is not after its
                // change date, it has a multi-store id, and its state is 3; equal dates still
                // qualify because the comparison is <=.
                var productsToDelete = gtReadDb.fnx_TowarSynch.FindAll((gtReadDb.fnx_TowarSynch.mt_LastSynchDate == null || gtReadDb.fnx_TowarSynch.mt_LastSynchDate <= gtReadDb.fnx_TowarSynch.mt_LastChangeDate) && gtReadDb.fnx_TowarSynch.mt_MultiStoreId != null && gtReadDb.fnx_TowarSynch.mt_StateId == 3)
                    .Select(gtReadDb.fnx_TowarSynch.mt_MultiStoreId);

                foreach (var row in productsToDelete)
                {
                    result.Add(row.mt_MultiStoreId);
                }

                // The count is logged only when something was found.
                if (result.Count() > 0)
                {
                    Log.Info($"      Liczba produktów do usunięcia: {result.Count()}");
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so the caller gets the ids gathered before
                // the error, possibly an empty list.
                Log.LogException(e, true);
            }
            return result;
        }

        #endregion ISyncBaseLocalDB_V8
    }
}
