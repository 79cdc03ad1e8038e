/*
 * Reads from the local database the multi-store identifiers of promotions marked for deletion but
 * not yet synchronised. It relies on the initialization flag, service arguments and logger shared
 * by the rest of the partial class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using Simple.Data;
using Zenrilio.SyncGT.Connector.Security;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncGT.Connector;
using System.Xml.Serialization;
using Zenrilio.WelnoTec.ExtensionMethods;
using System.Management;
using log4net;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        /// <summary>
        /// Metoda zwraca listę identyfikatorów promocji
        /// </summary>
        /// <returns>Lista identyfikatorów promocji</returns>
        public IList<int> GetPromotionsToDelete(DateTime syncTime)
        {
            // The access check runs before any database work, based on the initialization state.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var ids = new List<int>();

            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // Matches rows never synchronised or changed since their last sync, in state 3,
                // with a multi-store id. A row whose last sync date equals its last change date is
                // still included because of the <= comparison.
                var multiStoreIDs = db.fnx_PromocjaSynch.FindAll(
                        (db.fnx_PromocjaSynch.mt_LastSynchDate == null || db.fnx_PromocjaSynch.mt_LastSynchDate <= db.fnx_PromocjaSynch.mt_LastChangeDate)
                        && db.fnx_PromocjaSynch.mt_StateId == 3
                        && db.fnx_PromocjaSynch.mt_MultiStoreId != null)
                    .Select(db.fnx_PromocjaSynch.mt_MultiStoreId);

                // Each row's value is added as returned, so duplicate ids are kept.
                foreach (var mId in multiStoreIDs)
                    ids.Add(mId.mt_MultiStoreId);

                if (ids.Count() > 0)
                    Log.Info("      Liczba promocji do usunięcia: " + ids.Count());
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so the caller gets whatever ids were
                // collected before the failure, possibly none.
                Log.LogException(e, true);
            }

            return ids;
        }
    }
}
