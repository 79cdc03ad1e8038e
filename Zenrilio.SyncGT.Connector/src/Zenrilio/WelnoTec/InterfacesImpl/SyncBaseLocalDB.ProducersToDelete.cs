/*
 * Collects the multi-store IDs of counterparty sync rows that are in state 3 and have changed
 * since their last sync, for removal on the HO side. Any failure is logged rather than thrown.
 */
using Zenrilio.WelnoTec.ExtensionMethods;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Simple.Data;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.SyncGT;
using Zenrilio.SyncGT.Connector.Security;
using Zenrilio.ConnectorAPI.Interfaces;

namespace Zenrilio.WelnoTec.InterfacesImpl {
    /// <summary>
    /// SyncBaseLocalDB_V8 Interfejs synchronizacji z komputerem lokalnym
    /// </summary>
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9 {

        /// <summary>
        /// Metoda pobiera producentów przeznaczonych do usunięcia z HO.
        /// </summary>
        /// <param name="syncTime">Ostatni czas synchronizacji wprowadzony ze strony HO.</param>
        /// <returns>Lista ID producentów do usunięcia.</returns>
        public IList<int> GetProducersToDelete(DateTime syncTime) {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            // Created before the try block, so a caller gets a list even when the query throws.
            var result = new List<int>();
            try {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
                // Equal dates still qualify. A row synced at 10:00 and changed at 10:05 is
                // included, but a row synced at 10:10 after a 10:05 change is not. Rows that were
                // never synced are always included.
                var producersIds = db.fnx_KontrahentSynch.FindAll((db.fnx_KontrahentSynch.mt_LastSynchDate == null || db.fnx_KontrahentSynch.mt_LastSynchDate <= db.fnx_KontrahentSynch.mt_LastChangeDate) && db.fnx_KontrahentSynch.mt_StateId == 3 && db.fnx_KontrahentSynch.mt_MultiStoreId != null).Select(db.fnx_KontrahentSynch.mt_MultiStoreId);
                foreach (var producerId in producersIds) {
                    result.Add(producerId.mt_MultiStoreId);
                }
                if(result.Count() > 0)
                    Log.Info("      Liczba producentów do usunięcia: " + result.Count());
            } catch (Exception e) {
                // The second argument is passed as true. The exception is swallowed, so the result
                // holds the IDs added before the failure, which may be none.
                Log.LogException(e, true);
            }
            return result;
        }
    }
}
