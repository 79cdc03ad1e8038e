/*
 * Returns the multi-store ids of pictures to delete, read through a dynamic Simple.Data connection
 * after an access check. Rows qualify when their state id is 3, they have a multi-store id, and
 * they were never synced or last synced no later than their last change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector;
using Zenrilio.SyncGT.Connector.Security;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {

        #region ISyncBaseLocalDB_V2 Members

        public IList<int> GetPicturesToDelete(DateTime syncTime)
        {
            // The check runs outside the try block, so anything it throws reaches the caller
            // instead of being logged below.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var resultList = new List<int>();
            try
            {
                var connection = Database.OpenConnection(_serviceArgs.GetConnectionString());
                // A picture synced at 10:00 and changed at 10:05 qualifies, and so does one with
                // no sync date at all.
                var picturesTW = connection.fnx_ZdjecieTwSynch.FindAll(
                        (connection.fnx_ZdjecieTwSynch.mt_LastSynchDate == null || connection.fnx_ZdjecieTwSynch.mt_LastSynchDate <= connection.fnx_ZdjecieTwSynch.mt_LastChangeDate)
                        && connection.fnx_ZdjecieTwSynch.mt_StateId == 3
                        && connection.fnx_ZdjecieTwSynch.mt_MultiStoreId != null)
                    .Select(connection.fnx_ZdjecieTwSynch.mt_MultiStoreId);
                foreach (dynamic twId in picturesTW)
                {
                    resultList.Add(twId.mt_MultiStoreId);
                }
                if (resultList.Count() > 0)
                {
                    Log.Info("      Liczba zdjęć do usunięcia: " + resultList.Count());
                }
            }
            catch (Exception e)
            {
                // The ids gathered before a failure are still returned, so callers may get a
                // partial or empty list rather than an exception.
                ExtensionMethods.ExceptionUtilities.LogException(Log, e, true);
            }

            return resultList;
        }
        #endregion
    }
}
