/*
 * Builds the list of MultiStore ids for product code rows in state 3 that have a MultiStore id and
 * were either never synced or changed at or after their last sync, for removal from price
 * comparison sites. The access check runs before the method opens its own Simple.Data connection.
 * Any exception is logged and swallowed, so callers get the ids gathered so far, possibly none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Simple.Data;
using log4net;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncGT.Connector.Security;
using Zenrilio.WelnoTec.ExtensionMethods;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9
    {
        #region Historyzacja porównywarek

        public IList<int> GetProductAttributesOfPriceComparisonSitesToDelete(DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var idsToDelete = new List<int>();

            try
            {
                dynamic dynDB = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // A null mt_LastSynchDate counts as never synced. The <= comparison also picks
                // rows whose change time equals their sync time.
                var deleted = dynDB.fnx_TowarKodySynch.FindAll(
                    (dynDB.fnx_TowarKodySynch.mt_LastSynchDate == null
                    ||
                        dynDB.fnx_TowarKodySynch.mt_LastSynchDate <= dynDB.fnx_TowarKodySynch.mt_LastChangeDate)
                    &&
                        dynDB.fnx_TowarKodySynch.mt_StateId == 3
                    &&
                        dynDB.fnx_TowarKodySynch.mt_MultiStoreId != null)
                    .Select(dynDB.fnx_TowarKodySynch.mt_MultiStoreId);

                foreach (dynamic row in deleted)
                {
                    idsToDelete.Add(row.mt_MultiStoreId);
                }

                // Logging happens only when at least one id was found.
                if (idsToDelete.Count() > 0)
                {
                    Log.Info("      Liczba atrybutów dla porównywarek do usunięcia: " + idsToDelete.Count());
                }
            }
            catch (Exception exc)
            {
                Log.LogException(exc, true);
            }

            return idsToDelete;
        }

        #endregion
    }
}
