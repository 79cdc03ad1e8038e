/*
 * Reads product feature-key/feature links from the vwZenrilioSlWlasciwoscCechaTwSync view of the
 * local database and turns them into FeatureKeyFeatureDtoAPI objects for synchronization.
 * GetFeatureKeyFeaturesToAddUpdate checks access, selects rows whose StateId is 1 or 2, keeps only
 * rows carrying all three required ids, logs the count and returns the list, or null if anything
 * throws.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.ConnectorAPI;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using log4net;
using Simple.Data;
using Zenrilio.SyncGT.Connector.Security;
#endregion
namespace Zenrilio.WelnoTec.InterfacesImpl {
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9
                                         , ISyncBaseLocalDB_V8
                                         , ISyncBaseLocalDB_V7
                                         , ISyncBaseLocalDB_V6
                                         , ISyncBaseLocalDB_V5
                                         , ISyncBaseLocalDB_V4
                                         , ISyncBaseLocalDB_V3
                                         , ISyncBaseLocalDB_V2
                                         , ISyncBaseLocalDB
                                         , IDisposable {
        /// <summary>
        /// Pobiera powiązania właściwość-cecha towarów oczekujące na dodanie/aktualizację.
        /// </summary>
        /// <param name="syncTime">data synchronizacji</param>
        /// <returns>powiązania do dodania/aktualizacji</returns>
        public IList<FeatureKeyFeatureDtoAPI> GetFeatureKeyFeaturesToAddUpdate(DateTime syncTime) {
            // The access check runs before any connection is opened, using the initialization flag
            // held by the class.
            SecurityVerifier.VerifyAccess(_initializationPassed);
            var featureKeyFeaturesToAddUpdate = new List<FeatureKeyFeatureDtoAPI>();
            try {
                // A new connection is opened on each call, from the connection string held in
                // _serviceArgs.
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
                var rows = db.vwZenrilioSlWlasciwoscCechaTwSync.FindAll(db.vwZenrilioSlWlasciwoscCechaTwSync.StateId == 1 ||
                                      db.vwZenrilioSlWlasciwoscCechaTwSync.StateId == 2);
                foreach (var row in rows) {
                    int? subiektId = row.SubiektId;
                    int? zenrilioFeatureId = row.ZenrilioFeatureId;
                    int? zenrilioFeatureKeyId = row.ZenrilioFeatureKeyId;
                    // A row missing any of these three ids is skipped without logging, so the
                    // returned count can be lower than the number of selected rows.
                    if (subiektId.HasValue &&
                        zenrilioFeatureId.HasValue &&
                        zenrilioFeatureKeyId.HasValue) {
                        // ZenrilioId is copied from MultiStoreId without the null check applied to
                        // the three ids above.
                        var featureKeyFeature = new FeatureKeyFeatureDtoAPI {
                            SubiektId = subiektId.Value,
                            ZenrilioId = row.MultiStoreId,
                            ZenrilioFeatureId = zenrilioFeatureId.Value,
                            ZenrilioFeatureKeyId = zenrilioFeatureKeyId.Value
                        };
                        featureKeyFeaturesToAddUpdate.Add(featureKeyFeature);
                    }
                }
                if (featureKeyFeaturesToAddUpdate.Count() > 0) {
                    Log.Info("      Liczba powiązań właściwość-cecha towarów do dodania/aktualizacji: " +
                             featureKeyFeaturesToAddUpdate.Count());
                }
            }
            catch (Exception ex) {
                // Any failure, including one partway through the rows, discards the partial list
                // and returns null, so callers must tell null (error) apart from an empty list
                // (nothing to add or update).
                ExceptionUtilities.LogException(Log, ex, true);
                return null;
            }
            return featureKeyFeaturesToAddUpdate;
        }
    }
}
