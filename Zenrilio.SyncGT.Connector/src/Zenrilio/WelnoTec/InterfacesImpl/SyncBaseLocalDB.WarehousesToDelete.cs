/*
 * Gathers the multi-store identifiers of warehouses to delete by querying the fnx_MagazynSynch
 * view over a dynamic Simple.Data connection. Only rows whose mt_StateId is 3, that have a
 * multi-store id, and that were never synchronized or not since their last change, are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.WelnoTec.ExtensionMethods;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V9, Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V8, Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V7, Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V6, Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V5, Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V4, Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V3, Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V2, Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB, IDisposable
    {
        public IList<int> GetWarehousesToDelete(DateTime syncTime)
        {
            // The access check runs outside the try block, so anything it throws is not caught and
            // logged below.
            Zenrilio.SyncGT.Connector.Security.SecurityVerifier.VerifyAccess(_initializationPassed);
            //    lista potrzebna do zwrócenia
            var warehousesToDelete = new List<int>();
            try
            {
                //połączenie z bazą danych
                dynamic cn = Simple.Data.Database.OpenConnection(_serviceArgs.GetConnectionString());
                //odnosimy się bezpośrednio do kolumn widoku
                dynamic synchMagazyn = cn.fnx_MagazynSynch.FindAll((cn.fnx_MagazynSynch.mt_LastSynchDate == null || cn.fnx_MagazynSynch.mt_LastSynchDate <= cn.fnx_MagazynSynch.mt_LastChangeDate) && cn.fnx_MagazynSynch.mt_StateId == 3 && cn.fnx_MagazynSynch.mt_MultiStoreId != null).Select(cn.fnx_MagazynSynch.mt_MultiStoreId);
                //zwracamy magazyny które należy usunąć tu najłatwiej będziem operować na tym samym widoku fnx_MagazynSynch 
                foreach (var row in synchMagazyn)
                {
                    // The query's null filter means each row has a value here, which the dynamic
                    // binder converts to int.
                    warehousesToDelete.Add(row.mt_MultiStoreId);
                }

                // The count is logged only when something was found.
                if (warehousesToDelete.Count() > 0)
                {
                    Log.Info("      Liczba magazynów do usunięcia: " + warehousesToDelete.Count());
                }

            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so a failure mid-loop returns the rows read so
                // far.
                Log.LogException(ex, true);
            }
            return warehousesToDelete;
        }
    }
}
