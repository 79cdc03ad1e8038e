using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Zenrilio.WelnoTec.DataConversion.DataContract.Task;
using Zenrilio.WelnoTec.DataConversion.DataContract.Task.Products;
using Zenrilio.WelnoTec.DataConversion.DataContract.Task.Resources;
using Zenrilio.WelnoTec.DataConversion.DataContract.Task.Contractors;
using Zenrilio.WelnoTec.DataConversion.DataContract.Task.Warehouses;
using Zenrilio.WelnoTec.DataConversion.DataContract.Task.Documents;

using Zenrilio.WelnoTec.Sync;
using Zenrilio.WelnoTec.Settings;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.ConnectorAPI.DataContract.Task.Products;
using System.Collections.Concurrent;
using log4net.Repository.Hierarchy;
using Zenrilio.ConnectorAPI.Common;
using SimpleImpersonation;
using System.Security.Principal;
using Zenrilio.WelnoTec.DataConversion.Internal.Task.Contractors;
using Zenrilio.WelnoTec.Common;
using Zenrilio.WelnoTec.Common.Enums.ModelToEntity;
using Zenrilio.WelnoTec.DataConversion.Internal.Task.Products;
using Zenrilio.WelnoTec.DataConversion.Internal.Task.Warehouses;
using Simple.Data;
using System.Windows;
using Zenrilio.WelnoTec.DataConversion.DataContract.Task.Contractors.TenantBooking;
using ExceptionUtilities = Zenrilio.WelnoTec.ExtensionMethods.ExceptionUtilities;


namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, IDisposable
    {
        #region Products


        #region Product Groups

        /// <summary>
        /// syncTime is not used by this query.
        /// </summary>
        public IList<int> GetProductVariantGroupsToDelete(DateTime syncTime)
        {
            Zenrilio.SyncGT.Connector.Security.SecurityVerifier.VerifyAccess(_initializationPassed);

            List<int> resultList = new List<int>();

            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // The filter picks groups with mt_StateId 3 that already have a store-side id and
                // were never synced or last synced no later than their last change; the <= means a
                // sync at the same instant as the change still counts as pending.
                var welements = db.fnx_SlModelTwSynch.FindAll((db.fnx_SlModelTwSynch.mt_LastSynchDate == null || db.fnx_SlModelTwSynch.mt_LastSynchDate <= db.fnx_SlModelTwSynch.mt_LastChangeDate)
                                 && db.fnx_SlModelTwSynch.mt_StateId == 3 && db.fnx_SlModelTwSynch.mt_MultiStoreId != null).Select(db.fnx_SlModelTwSynch.mt_MultiStoreId);

                foreach (var welement in welements)
                {
                    // Only the store-side id is returned, never the local key; mt_MultiStoreId is
                    // read as int, so the column's values must fit that type.
                    resultList.Add(welement.mt_MultiStoreId);
                }

                // Nothing is logged when no groups match.
                if (resultList.Count() > 0)
                {
                    Log.Info("      Liczba modeli towarów do usunięcia: " + resultList.Count());
                }
            }
            catch (Exception e)
            {
                // Failures, including a failed connection, are only logged, so the caller gets
                // whatever ids were collected before the error, often none.
                e.LogException(Log, true);
            }

            return resultList;
        }

        #endregion Product Groups

        #endregion Products
    }
}
