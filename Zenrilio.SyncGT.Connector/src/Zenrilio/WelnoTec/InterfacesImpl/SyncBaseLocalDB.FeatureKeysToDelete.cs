/*
 * Collects the mt_MultiStoreId values of fnx_SlWlasciwoscTwSynch rows that have mt_StateId 3, a
 * non-null mt_MultiStoreId, and either no mt_LastSynchDate or one not later than
 * mt_LastChangeDate.
 */
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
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
        public System.Collections.Generic.IList<int> GetFeatureKeysToDelete(System.DateTime syncTime)
        {
            // Any exception from this check reaches the caller, because it runs outside the try.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            List<int> result = new List<int>();
            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
                // Rows qualify if they were never synced or were changed since the last sync.
                // Equal dates also pass: a row synced at 10:00 and changed at 10:00 is returned.
                var matchingFeatures = db.fnx_SlWlasciwoscTwSynch.FindAll(
                    (db.fnx_SlWlasciwoscTwSynch.mt_LastSynchDate == null ||
                     db.fnx_SlWlasciwoscTwSynch.mt_LastSynchDate <= db.fnx_SlWlasciwoscTwSynch.mt_LastChangeDate) &&
                    db.fnx_SlWlasciwoscTwSynch.mt_StateId == 3 &&
                    db.fnx_SlWlasciwoscTwSynch.mt_MultiStoreId != null)
                    .Select(db.fnx_SlWlasciwoscTwSynch.mt_MultiStoreId);

                foreach (var matchingFeature in matchingFeatures)
                {
                    result.Add(matchingFeature.mt_MultiStoreId);
                }

                // A count is logged only when something is found.
                if (result.Count() > 0)
                {
                    Log.Info("      Liczba właściwości towarów do usunięcia: " + result.Count());
                }

            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so a failed query returns an empty or partly
                // filled list.
                Log.LogException(ex, true);
            }

            return result;
        }
    }
}
