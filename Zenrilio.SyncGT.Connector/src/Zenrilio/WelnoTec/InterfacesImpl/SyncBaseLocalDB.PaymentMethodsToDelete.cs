/*
 * Reads the payment-method sync table in the local database and returns the multi-store IDs of
 * rows in state 3 that are still pending sync; errors are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.ConnectorAPI;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB
    {
        public IList<int> GetPaymentMethodsToDelete(DateTime syncTime)
        {
            // The initialization check runs before any database work.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var paymentMethodsIDsToDelete = new List<int>();

            try
            {
                dynamic db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // A row is pending when it was never synced or its last sync is not later than its
                // last change, so equal timestamps still count; rows with a null multi-store ID
                // are skipped.
                var paymentMethods = db.fnx_PlatnoscSynch.FindAll((db.fnx_PlatnoscSynch.mt_LastSynchDate == null || db.fnx_PlatnoscSynch.mt_LastSynchDate <= db.fnx_PlatnoscSynch.mt_LastChangeDate) && db.fnx_PlatnoscSynch.mt_StateId == 3 && db.fnx_PlatnoscSynch.mt_MultiStoreId != null).Select(db.fnx_PlatnoscSynch.mt_MultiStoreId);

                foreach (var paymentMethod in paymentMethods)
                {
                    paymentMethodsIDsToDelete.Add(paymentMethod.mt_MultiStoreId);
                }

                if (paymentMethodsIDsToDelete.Count() > 0)
                    Log.Info("      Liczba płatności do usunięcia: " + paymentMethodsIDsToDelete.Count());
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller gets whatever IDs were collected
                // before the failure, possibly none.
                ExceptionUtilities.LogException(Log, ex, true);
            }

            return paymentMethodsIDsToDelete;
        }
    }
}
