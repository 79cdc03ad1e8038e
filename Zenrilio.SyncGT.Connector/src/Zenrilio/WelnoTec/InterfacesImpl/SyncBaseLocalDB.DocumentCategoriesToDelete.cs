/*
 * Collects, from the GT database, the store-side ids of document categories marked for deletion
 * that have not been synced since their last change, and returns them as a list of integers.
 * Access is verified before any database work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Simple.Data;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    /// <summary>
    /// Implementacja interfejsu ISyncBaseLocalDB dla API wersji 0009.
    /// </summary>
    public partial class SyncBaseLocalDB
    {
        #region Metody publiczne do pobierania danych z bazy GT (v0009)

        /// <summary>
        /// Pobiera z bazy danych GT identyfikatory kategorii dokumentów do usunięcia.
        /// </summary>
        /// <returns>Lista identyfikatorów kategorii dokumentów do usunięcia</returns>
        public IList<int> GetDocumentCategoriesToDelete(DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Declared outside the try so it stays in scope for the return after the catch block.
            var deleteList = new List<int>();
            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // Matches rows with state id 3 and a non-null store id that either were never
                // synced or were last synced no later than their last change. Only the store id
                // column is projected.
                var removeListWithNulls = db.fnx_KategoriaSynch
                    .FindAll((db.fnx_KategoriaSynch.mt_LastSynchDate == null ||
                              db.fnx_KategoriaSynch.mt_LastSynchDate <= db.fnx_KategoriaSynch.mt_LastChangeDate)
                             && db.fnx_KategoriaSynch.mt_StateId == 3
                             && db.fnx_KategoriaSynch.mt_MultiStoreId != null)
                    .Select(db.fnx_KategoriaSynch.mt_MultiStoreId);

                // Rows are read here. If reading fails partway, ids added before the failure stay
                // in the list.
                foreach (var item in removeListWithNulls)
                {
                    deleteList.Add(item.mt_MultiStoreId);
                }

                // Logs only when there is at least one id, so an empty result adds no log line.
                if (deleteList.Count() > 0)
                {
                    Log.Info("      Liczba kategorii dokumentów do usunięcia: " + deleteList.Count());
                }
            }
            catch (Exception ex)
            {
                ExceptionUtilities.LogException(Log, ex, true);
            }
            return deleteList;
        }

        #endregion
    }
}
