/*
 * Returns the multi-store ids of discount rows in state 3 that were never synced or have changed
 * since their last sync. If the query fails, the error is logged and the ids gathered so far are
 * returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Zenrilio.ConnectorAPI;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using Simple.Data;
using System.Dynamic;
using System.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB, ISyncBaseLocalDB_V2, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V9, IDisposable
    {
        public IList<int> GetDiscountsToDelete(DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Created before the try block so that a failure still returns a list, which may be
            // empty or partly filled.
            List<int> result = new List<int>();

            try
            {
                dynamic db = Database.OpenConnection(_serviceArgs.GetConnectionString());
                // "<=" means a row whose last sync date equals its change date is still returned.
                // Rows with a null multi-store id are skipped.
                dynamic discounts = db.fnx_SlRabatSynch.FindAll((db.fnx_SlRabatSynch.mt_LastSynchDate == null || db.fnx_SlRabatSynch.mt_LastSynchDate <= db.fnx_SlRabatSynch.mt_LastChangeDate) && db.fnx_SlRabatSynch.mt_StateId == 3 &&
                    db.fnx_SlRabatSynch.mt_MultiStoreId != null).Select(db.fnx_SlRabatSynch.mt_MultiStoreId);

                foreach (var item in discounts)
                {
                    result.Add(item.mt_MultiStoreId);
                }

                if (result.Count() > 0)
                {
                    Log.Info("      Liczba rabatów do usunięcia: " + result.Count());
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so callers cannot tell a failure from having no
                // discounts.
                Log.LogException(ex, true);
            }

            return result;
        }
    }
}
