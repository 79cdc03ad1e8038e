/*
 * Reads VAT rate rows from a database view and maps each one to a VATStakeDtoAPI for the connector
 * to add or update. The connection string comes from the service arguments. Rows are filtered by
 * state, copied field by field and collected into a list. The count is logged when non-zero. Any
 * exception is logged and turns the result into null.
 */
using Zenrilio.ConnectorAPI;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using log4net;
using Simple.Data;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6,
        ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {

        public IList<VATStakeDtoAPI> GetVATStakesToAddUpdate(DateTime syncTime)
        {
            // The access check on the initialization flag runs before any connection is opened.
            SecurityVerifier.VerifyAccess(_initializationPassed);
            var result = new List<VATStakeDtoAPI>();

            try
            {
                dynamic db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // Only rows whose StateId is 1 or 2 are read; every other state is left out.
                var enabled = db.vwZenrilioStawkaVATSync.FindAll(db.vwZenrilioStawkaVATSync.StateId == 1 
                    || db.vwZenrilioStawkaVATSync.StateId == 2);

                foreach (dynamic reader in enabled)
                {
                    var dto = new VATStakeDtoAPI();

                    // A null SubiektId leaves the DTO's default value in place.
                    int? subiektId = reader.SubiektId;
                    if (subiektId.HasValue)
                        dto.SubiektId = subiektId.Value;

                    dto.ZenrilioId = reader.MultiStoreId;

                    var name = (string)reader.vat_Nazwa;
                    if (!String.IsNullOrEmpty(name))
                        dto.Name = name;

                    // Reading as decimal? means a null rate leaves Value unset instead of throwing
                    // on the cast.
                    var value = (decimal?)reader.vat_Stawka;
                    if (value != null)
                        dto.Value = (decimal) value;

                    var symbol = (string)reader.vat_Symbol;
                    if (!String.IsNullOrEmpty(symbol))
                        dto.Symbol = symbol;

                    result.Add(dto);
                }
                // Nothing is logged for an empty result; three rows log a count of 3.
                if (result.Count() > 0)
                {
                    Log.Info("      Liczba stawek VAT do dodania/aktualizacji: " + result.Count());
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                // Callers get null on failure, not an empty list, so they must handle the two
                // cases separately.
                return null;
            }
            return result;
        }
    }
}
