/*
 * Reads warehouse rows in state 1 or 2 from a local database view and maps each into a
 * WarehouseDtoAPI to be added or updated. The access check runs first. A connection is then opened
 * from the service arguments, and each row is copied field by field, skipping nulls and empty
 * strings. Any exception during the query or mapping is logged and yields null instead of a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using log4net;
using Simple.Data;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        #region Fields
        #endregion


        public IList<WarehouseDtoAPI> GetWarehousesToAddUpdate(DateTime syncTime)
        {
            // This runs outside the try block, so a failure here is not caught and turned into
            // null.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            List<WarehouseDtoAPI> warehouses = new List<WarehouseDtoAPI>();

            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // Rows in any other state are left out of the result.
                var rows = db.vwZenrilioMagazynSync.FindAll(db.vwZenrilioMagazynSync.StateId == 1
                    || db.vwZenrilioMagazynSync.StateId == 2);

                foreach (var row in rows)
                {
                    WarehouseDtoAPI warehouse = new WarehouseDtoAPI();

                    // A null SubiektId leaves the DTO's default in place instead of throwing on
                    // Value.
                    Nullable<int> subiektId = row.SubiektId;
                    if (subiektId.HasValue) warehouse.SubiektId = subiektId.Value;
                    // ZenrilioId stays nullable, presumably null for warehouses not yet uploaded.
                    warehouse.ZenrilioId = (Nullable<int>)row.MultiStoreId;

                    // An empty or null name, symbol or description is skipped, so the DTO keeps
                    // its own default for that field.
                    string stringValue = row.mag_Nazwa;
                    if (!String.IsNullOrEmpty(stringValue))
                    {
                        warehouse.Name = stringValue;
                    }
                    stringValue = row.mag_Symbol;
                    if (!String.IsNullOrEmpty(stringValue))
                    {
                        warehouse.Symbol = stringValue;
                    }
                    stringValue = row.mag_Opis;
                    if (!String.IsNullOrEmpty(stringValue))
                    {
                        warehouse.Description = stringValue;
                    }

                    Nullable<bool> boolValue = row.mag_Glowny;
                    if (boolValue.HasValue) warehouse.IsMain = boolValue.Value;                    

                    warehouses.Add(warehouse);
                }

                // The count is logged only when non-zero, but an empty list is still returned.
                if (warehouses.Count() > 0)
                {
                    Log.Info("      Liczba magazynów do dodania/aktualizacji: " + warehouses.Count());
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                // Callers must tell null, meaning failure, apart from an empty list, meaning
                // nothing to sync.
                return null;
            }
            return warehouses;
        }

    }
}
