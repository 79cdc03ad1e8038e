/*
 * Collects MultiStore IDs of currency rows from fnx_SlWalutaSynch that are in state 3 and either
 * changed since their last synchronization or were never synchronized. After the access check it
 * queries through Simple.Data, copies each selected ID into a list and logs the count when it is
 * nonzero; errors are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Simple.Data;
using log4net;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    /// <summary>Operacje synchronizacji lokalnej bazy danych w systemie Zenrilio.</summary>
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        /// <summary>
        /// Zwraca ID walut, które należy usunąć.
        /// </summary>
        /// <param name="syncTime">Data ostatniej synchronizacji.</param>
        /// <returns>Lista ID walut do usunięcia.</returns>
        public IList<int> GetCurrencyToDelete(DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            List<int> delCurrency = new List<int>();

            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // Equal dates still qualify: synced at 10:05 and changed at 10:05 is returned,
                // synced at 10:06 and changed at 10:05 is not. Rows lacking a MultiStore ID are
                // excluded because that ID is the result.
                var rows = db.fnx_SlWalutaSynch.FindAll(
                    (db.fnx_SlWalutaSynch.mt_LastSynchDate == null || db.fnx_SlWalutaSynch.mt_LastSynchDate <= db.fnx_SlWalutaSynch.mt_LastChangeDate)
                    && db.fnx_SlWalutaSynch.mt_StateId == 3
                    && db.fnx_SlWalutaSynch.mt_MultiStoreId != null)
                    .Select(db.fnx_SlWalutaSynch.mt_MultiStoreId);

                foreach (var item in rows)
                {
                    delCurrency.Add(item.mt_MultiStoreId);
                }

                if (delCurrency.Count() > 0)
                {
                    Log.Info("      Liczba walut do usunięcia: " + delCurrency.Count());
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so callers get an empty or partly filled list on
                // failure.
                ExceptionUtilities.LogException(Log, ex, true);
            }
            return delCurrency;
        }
    }
}
