/*
 * Gathers the multi-store ids of feature-key feature links that are in state 3 and have changed
 * since their last sync or were never synced. It opens a connection from the service arguments,
 * filters the synch view, logs how many ids it found and returns them.
 */
using System;
using System.Collections.Generic;
using Zenrilio.ConnectorAPI.Interfaces;
using log4net;
using System.Data.SqlClient;
using System.Data;
using Zenrilio.SyncGT.Connector.Security;
using System.Management;
using Simple.Data;
using Zenrilio.WelnoTec.ExtensionMethods;
using System.Linq;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        public IList<int> GetFeatureKeyFeaturesToDelete(DateTime syncTime)
        {
            // This check sits outside the try, so anything it throws reaches the caller instead of
            // being caught below.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            List<int> listToDelete = new List<int>();

            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // A never-synced row (null date) qualifies, as does a tie between sync and change
                // dates; rows without a multi-store id are excluded.
                var features = db.fnx_SlWlasciwoscCechaTwSynch.FindAll(
                    (db.fnx_SlWlasciwoscCechaTwSynch.mt_LastSynchDate == null ||
                     db.fnx_SlWlasciwoscCechaTwSynch.mt_LastSynchDate <= db.fnx_SlWlasciwoscCechaTwSynch.mt_LastChangeDate) &&
                    db.fnx_SlWlasciwoscCechaTwSynch.mt_StateId == 3 &&
                    db.fnx_SlWlasciwoscCechaTwSynch.mt_MultiStoreId != null)
                    .Select(db.fnx_SlWlasciwoscCechaTwSynch.mt_MultiStoreId);

                foreach (var feature in features)
                    listToDelete.Add(feature.mt_MultiStoreId);

                if( listToDelete.Count() > 0)
                {
                    Log.Info("      Liczba powiązań właściwość-cecha towarów do usunięcia: " + listToDelete.Count());
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so the caller gets whatever ids were gathered
                // before the failure, possibly none.
                Log.LogException(ex, true);
            }

            return listToDelete;
        }
    }
}
