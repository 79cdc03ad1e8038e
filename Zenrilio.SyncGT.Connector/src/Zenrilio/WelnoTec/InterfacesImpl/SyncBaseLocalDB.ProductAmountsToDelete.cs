/*
 * Reads the ids of changed product amount rows in state 3 from fnx_StanSynch over Simple.Data,
 * logs how many there are, and returns them as the product amounts to delete.
 */
namespace Zenrilio.WelnoTec.InterfacesImpl
{
    using Zenrilio.ConnectorAPI;
    using Zenrilio.ConnectorAPI.Interfaces;
    using Zenrilio.WelnoTec.ExtensionMethods;
    using Zenrilio.SyncGT.Connector.Security;
    using Simple.Data;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;


    /// <summary>
    /// Synchronizacja z bazą danych programu Stan Magazynowy Zenrilio.
    /// </summary>
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB, ISyncBaseLocalDB_V2, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V5, 
        ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V9, IDisposable
    {
        public IList<int> GetProductAmountsToDelete(DateTime syncTime)
        {
            // This check runs before the try block, so anything it throws reaches the caller
            // rather than being logged here.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var productAmountsToDelete = new List<int>();
            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // A row qualifies when it was never synced or its last sync is not later than its
                // last change, so equal dates still count; it also needs a non-null multi-store
                // id.
                var allProductAmountMulti = db.fnx_StanSynch
                    .FindAll((db.fnx_StanSynch.mt_LastSynchDate == null || db.fnx_StanSynch.mt_LastSynchDate <= db.fnx_StanSynch.mt_LastChangeDate) &&
                    db.fnx_StanSynch.mt_StateId == 3 && db.fnx_StanSynch.mt_MultiStoreId != null)
                    .Select(db.fnx_StanSynch.mt_MultiStoreId);

                foreach (var row in allProductAmountMulti)
                {
                    productAmountsToDelete.Add(row.mt_MultiStoreId);
                }

                if (productAmountsToDelete.Count() > 0)
                {
                    Log.Info("      Liczba ilości produktów do usunięcia: " + productAmountsToDelete.Count());
                }

            }
            catch (Exception e)
            {
                // Errors are logged, not rethrown, so callers cannot tell a failure from an empty
                // result.
                Log.LogException(e, true);
            }
            // If enumeration fails partway, the ids gathered before the error are still returned.
            return productAmountsToDelete;
        }
    }
}
