/*
 * Reads the multi-store ids of group rows that have state id 3, carry a multi-store id, and were
 * never synchronized or have changed since their last synchronization. The access check uses the
 * class's shared initialization flag, and the connection string comes from the shared service
 * arguments.
 */
namespace Zenrilio.WelnoTec.InterfacesImpl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Simple.Data;
    using System.Management;
    using Zenrilio.WelnoTec.ExtensionMethods;
    using System.Data;

    partial class SyncBaseLocalDB : IDisposable
    {
        public IList<Int32> GetGroupsToDelete(DateTime syncTime)
        {
            // This check sits outside the try, so if it throws, the exception reaches the caller
            // rather than the catch below.
            SyncGT.Connector.Security.SecurityVerifier.VerifyAccess(_initializationPassed);
            List<Int32> groupsToDelete = new List<Int32>();

            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // Without the null test, never-synchronized rows would fail the <= comparison and
                // be missed; rows with equal dates also count.
                foreach (var item in db.fnx_GrupaTwSynch.FindAll(
                    (db.fnx_GrupaTwSynch.mt_LastSynchDate == null ||
                    db.fnx_GrupaTwSynch.mt_LastSynchDate <= db.fnx_GrupaTwSynch.mt_LastChangeDate) &&
                    db.fnx_GrupaTwSynch.mt_StateId == 3 &&
                    db.fnx_GrupaTwSynch.mt_MultiStoreId != null)
                    .Select(db.fnx_GrupaTwSynch.mt_MultiStoreId))
                {
                    groupsToDelete.Add(item.mt_MultiStoreId);
                }

                if (groupsToDelete.Count() > 0)
                {
                    Log.Info("      Liczba grup do usunięcia: " + groupsToDelete.Count());
                }
                
            }
            catch (Exception exception)
            {
                // Any failure is logged and the list gathered so far, which may be empty or
                // partial, is returned instead of throwing.
                Log.LogException(exception, true);
            }
            return groupsToDelete;
        }
    }
}
