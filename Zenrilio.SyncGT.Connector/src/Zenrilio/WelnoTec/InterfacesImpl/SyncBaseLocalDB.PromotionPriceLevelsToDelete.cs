/*
 * Collects the multi-store ids of promotion price level rows that are flagged with state 3 and not
 * yet synced, and returns them as a list. Any exception is logged and swallowed, so callers get
 * whatever was gathered before the failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Odbc;
using System.Data;
using Zenrilio.ConnectorAPI;
using System.Collections.Concurrent;
using log4net;
using Zenrilio.WelnoTec.ExtensionMethods;
using System.Data.Common;
using Zenrilio.ConnectorAPI.Interfaces;
using System.Runtime;
using Zenrilio.SyncGT.Connector.Security;


namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, IDisposable
    {
        //<summary>
        /// Pobranie identyfikatorów poziomów cen promocji do usunięcia
        /// </summary>
        /// <param name="syncTime">Czas bieżącej synchronizacji (używamy, aby spójność node'ow była zachowana)</param>
        /// <returns>Identyfikatory poziomów cen promocji do usunięcia</returns>
        public IList<int> GetPromotionPriceLevelsToDelete(DateTime syncTime)
        {
            // Called outside the try block, so anything it throws is not caught or logged here.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            List<int> priceLevelsToDelete = new List<int>();

            try
            {
                dynamic db = Simple.Data.Database.OpenConnection(_serviceArgs.GetConnectionString());

                // A row qualifies if it was never synced (null last sync date) or changed at or
                // after its last sync. Null multi-store ids are excluded, so each added value
                // comes from a real id.
                var rows = db.fnx_PromocjaPoziomCenSynch.FindAll((db.fnx_PromocjaPoziomCenSynch.mt_LastSynchDate == null || db.fnx_PromocjaPoziomCenSynch.mt_LastSynchDate <= db.fnx_PromocjaPoziomCenSynch.mt_LastChangeDate)
                            && db.fnx_PromocjaPoziomCenSynch.mt_StateId == 3
                            && db.fnx_PromocjaPoziomCenSynch.mt_MultiStoreId != null)
                            .Select(db.fnx_PromocjaPoziomCenSynch.mt_MultiStoreId);

                foreach (var row in rows)
                {
                    priceLevelsToDelete.Add(row.mt_MultiStoreId);
                }
                // Logs only when at least one id was found, so empty runs add no log lines.
                if (priceLevelsToDelete.Count() > 0)
                {
                    Log.Info("      Liczba poziomów cen promocji do usunięcia: " + priceLevelsToDelete.Count());
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so a failure mid-loop returns the ids read so far,
                // or an empty list.
                Log.LogException(ex, true);
            }

            return priceLevelsToDelete;
        }
    }
}
