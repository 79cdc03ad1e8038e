/*
 * Reads the store-side ids (mt_MultiStoreId) of product feature rows in fnx_CechaTwSynch that have
 * state 3 and changed since their last sync, logs how many were found, and returns them as a list.
 */
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using Simple.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6,
        ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable

    {
        public System.Collections.Generic.IList<int> GetProductFeaturesToDelete(DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            List<int> productFeaturesToDelete = new List<int>();
            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
                
                   // A row qualifies when it was never synced (null mt_LastSynchDate) or its last
                   // sync is at or before its last change, its state is 3 and it has a store-side
                   // id; only that id column is fetched.
                   var rows =  db.fnx_CechaTwSynch.FindAll((db.fnx_CechaTwSynch.mt_LastSynchDate == null || db.fnx_CechaTwSynch.mt_LastSynchDate <= db.fnx_CechaTwSynch.mt_LastChangeDate) 
                        && db.fnx_CechaTwSynch.mt_StateId == 3 && db.fnx_CechaTwSynch.mt_MultiStoreId != null)
                        .Select(db.fnx_CechaTwSynch.mt_MultiStoreId);

                   foreach (dynamic item in rows)
                   {
                       productFeaturesToDelete.Add(item.mt_MultiStoreId);
                   }

                   // The count is logged only when at least one id was found.
                   if (productFeaturesToDelete.Count() > 0)
                {
                    Log.Info("      Liczba cech produktów do usunięcia: " + productFeaturesToDelete.Count());
                }
            }
            catch (Exception exc)
            {
                // Any failure is logged and swallowed, so the caller gets the ids collected before
                // the error, possibly an empty list, instead of an exception.
                Log.LogException(exc, true);
            }
            return productFeaturesToDelete;
        }


    }
}
