/*
 * Reads feature rows marked for adding or updating from a database view and maps each one into a
 * FeatureDtoAPI for the sync connector. An access check runs first, then the query opens its own
 * connection from the service arguments. Any error is logged and turned into a null result, so
 * callers must tell null (failure) apart from an empty list (nothing to sync).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        #region Public Methods and Operators

        // ReSharper disable once MethodTooLong
        public IList<FeatureDtoAPI> GetFeaturesToAddUpdate(DateTime syncTime)
        {
            // This sits outside the try, so anything it throws is not caught or turned into null
            // below.
            SecurityVerifier.VerifyAccess(_initializationPassed);
            var featuresToUpdate = new List<FeatureDtoAPI>();
            try
            {
                var db = Simple.Data.Database.OpenConnection(_serviceArgs.GetConnectionString());
                // Only rows with StateId 1 or 2 are read; rows in any other state are left out.
                var features = db.vwZenrilioSlCechaTwSync.FindAll(db.vwZenrilioSlCechaTwSync.StateId == 1 || db.vwZenrilioSlCechaTwSync.StateId == 2);
                foreach (var feature in features)
                {
                    FeatureDtoAPI featureToAdd = new FeatureDtoAPI();
                    // A null SubiektId leaves the DTO's default value.
                    int? subiektId = feature.SubiektId;
                    if (subiektId != null)
                    {
                        featureToAdd.SubiektId = (int) subiektId;
                    }
                    featureToAdd.ZenrilioId = feature.MultiStoreId;
                    string Name = feature.ctw_Nazwa;
                    // A null or empty name is not copied, so Name keeps its default.
                    if (!string.IsNullOrEmpty(Name))
                    {
                        featureToAdd.Name = Name;
                    }
                    featuresToUpdate.Add(featureToAdd);
                }
                if (featuresToUpdate.Count() > 0)
                {
                    Log.Info("      Liczba funkcji do dodania/aktualizacji: " + featuresToUpdate.Count());
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                return null;
            }
            return featuresToUpdate;
        }
        #endregion

        #region Static Fields


        #endregion
    }
}
