/*
 * Collects the multi-store ids of promotion product rows in fnx_PromocjaTowarSynch that have state
 * id 3 and are unsynchronized or changed since their last synchronization. The query runs through
 * a Simple.Data dynamic connection, and a count is logged when anything is found.
 */
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using Simple.Data;
using System.Data;
using Zenrilio.SyncGT.Connector.Security;
using System.Transactions;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, IDisposable
    {
        #region Metody implementujące interfejs synchronizacji

        /// <summary>
        /// Pobiera id towarów z promocji do usunięcia
        /// </summary>
        /// <returns>Tablica id towarów z promocji do usunięcia</returns>
        /// <param name="syncTime">Czas ostatniej synchronizacji</param>
        public IList<int> GetPromotionProductsToDelete(DateTime syncTime)
        {
            // This runs outside the try block, so anything it raises is not caught by the logging
            // handler below.
            SecurityVerifier.VerifyAccess(_initializationPassed);
            var promotionProductsToDelete = new List<int>();

            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // A row qualifies if it was never synchronized (null last sync date) or changed at
                // or after its last sync. For example, synced at 10:00 and changed at 10:05, it is
                // included.
                var multiStore = db.fnx_PromocjaTowarSynch
                    .FindAll((db.fnx_PromocjaTowarSynch.mt_LastSynchDate == null || db.fnx_PromocjaTowarSynch.mt_LastSynchDate <= db.fnx_PromocjaTowarSynch.mt_LastChangeDate)
                        && db.fnx_PromocjaTowarSynch.mt_StateId == 3
                        && db.fnx_PromocjaTowarSynch.mt_MultiStoreId != null)
                    .Select(db.fnx_PromocjaTowarSynch.mt_MultiStoreId);

                foreach (dynamic item in multiStore)
                {
                    promotionProductsToDelete.Add(item.mt_MultiStoreId);
                }

                if (promotionProductsToDelete.Count() > 0)
                {
                    Log.Info("      Liczba towarów promocji do usunięcia: " + promotionProductsToDelete.Count());
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so the caller gets whatever ids were added
                // before the failure.
                Log.LogException(ex, true);
            }

            // The list is empty when no row matches or the query fails before any id is read.
            return promotionProductsToDelete;
        }
        #endregion
    }
}
