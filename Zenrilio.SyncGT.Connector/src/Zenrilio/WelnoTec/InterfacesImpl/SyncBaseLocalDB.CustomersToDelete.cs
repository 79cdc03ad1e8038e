/*
 * Gathers the store-side identifiers of customers marked for deletion whose change has not yet
 * been synchronized. It reads them through a Simple.Data dynamic connection and returns them as a
 * list of integers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Simple.Data;
using Zenrilio.ConnectorAPI.Interfaces;
using System.Linq.Expressions;
using System.Data;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.WelnoTec.ExtensionMethods;
using System.Dynamic;
using Zenrilio.SyncGT.Connector;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, IDisposable
    {
        #region IdsToSynchronize

        public IList<int> GetCustomersToDelete(DateTime syncTime)
        {
            // This check runs outside the try block, so anything it throws reaches the caller
            // instead of the log below.
            SecurityVerifier.VerifyAccess(_initializationPassed);
            var toDelete = new List<int>();
            try
            {
                var connection = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // A row qualifies when it was never synced or was changed at or after its last
                // sync, has state 3 and has a store id. Only that id column is fetched.
                var storeCustomersToDelete = connection.fnx_KontrahentSklepuSynch
                    .FindAll((connection.fnx_KontrahentSklepuSynch.mt_LastSynchDate == null ||
                        connection.fnx_KontrahentSklepuSynch.mt_LastSynchDate <= connection.fnx_KontrahentSklepuSynch.mt_LastChangeDate) &&
                        connection.fnx_KontrahentSklepuSynch.mt_StateId == 3 && connection.fnx_KontrahentSklepuSynch.mt_MultiStoreId != null)
                    .Select(connection.fnx_KontrahentSklepuSynch.mt_MultiStoreId);

                foreach (var entity in storeCustomersToDelete)
                {
                    toDelete.Add(entity.mt_MultiStoreId);
                }

                if (toDelete.Count() > 0)
                    Log.Info("      Liczba kontrahentów do usunięcia: " + toDelete.Count());
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so the caller receives whatever ids were
                // gathered before the failure, possibly an empty list.
                Log.LogException(ex, true);
            }

            return toDelete;
        }
        #endregion
    }
}
