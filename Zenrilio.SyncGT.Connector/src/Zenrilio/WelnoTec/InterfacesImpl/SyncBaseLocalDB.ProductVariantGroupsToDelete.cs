/*
 * Collects the multi-store ids of product models that the local database flags for removal and
 * that still need syncing. The query runs only after an access check using the class's
 * initialization flag. Failures are logged, not thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using System.Collections.Concurrent;
using log4net.Repository.Hierarchy;
using System.Security.Principal;
using Simple.Data;
using System.Windows;
using ExceptionUtilities = Zenrilio.WelnoTec.ExtensionMethods.ExceptionUtilities;


namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, IDisposable
    {
        #region Products


        #region Product Groups

        public IList<int> GetProductVariantGroupsToDelete(DateTime syncTime)
        {
            // Runs before any database work, so nothing is queried until this check has been
            // passed.
            Zenrilio.SyncGT.Connector.Security.SecurityVerifier.VerifyAccess(_initializationPassed);

            List<int> resultList = new List<int>();

            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // A row qualifies when it was never synced or changed at or after its last sync
                // (equal dates still qualify, since the test is <=), its state id is 3 and it has
                // a multi-store id.
                var rows = db.fnx_SlModelTwSynch.FindAll((db.fnx_SlModelTwSynch.mt_LastSynchDate == null || db.fnx_SlModelTwSynch.mt_LastSynchDate <= db.fnx_SlModelTwSynch.mt_LastChangeDate)
                                 && db.fnx_SlModelTwSynch.mt_StateId == 3 && db.fnx_SlModelTwSynch.mt_MultiStoreId != null).Select(db.fnx_SlModelTwSynch.mt_MultiStoreId);

                foreach (var row in rows)
                {
                    resultList.Add(row.mt_MultiStoreId);
                }

                if (resultList.Count() > 0)
                {
                    Log.Info("      Liczba modeli towarów do usunięcia: " + resultList.Count());
                }
            }
            catch (Exception e)
            {
                // The exception is swallowed, so callers get whatever ids were gathered so far,
                // possibly an empty or partial list, rather than an error.
                Log.LogException(e, true);
            }

            return resultList;
        }

        #endregion Product Groups

        #endregion Products
    }
}
