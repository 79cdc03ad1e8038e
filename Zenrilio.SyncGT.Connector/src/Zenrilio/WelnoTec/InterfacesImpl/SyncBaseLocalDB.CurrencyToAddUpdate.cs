/*
 * Collects currency records that need adding or updating by querying a database view for rows
 * whose StateId is 1 or 2 and mapping each row onto a CurrencyDtoAPI. The access check runs before
 * any connection is opened. Column values that are null or empty leave the matching DTO property
 * at its default. A non-empty result is logged with its count, and any exception is logged and
 * turns the result into null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using log4net;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {

        public IList<CurrencyDtoAPI> GetCurrencyToAddUpdate(DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            List<CurrencyDtoAPI> currencyDtoApi = new List<CurrencyDtoAPI>();
            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // Only rows with StateId equal to 1 or 2 are read; rows with any other state are
                // left out of the result.
                var toAdd = db.vwZenrilioSlWalutaSync.FindAll(db.vwZenrilioSlWalutaSync.StateId == 1 || db.vwZenrilioSlWalutaSync.StateId == 2);

                foreach (var currency in toAdd)
                {
                    var dto = new CurrencyDtoAPI();

                    // Casting to a nullable type lets a NULL column be read without throwing, so
                    // the DTO keeps its default SubiektId.
                    var subiektId = (int?)currency.SubiektId;
                    if (subiektId.HasValue)
                    {
                        dto.SubiektId = subiektId.Value;
                    }

                    // Unlike the other columns, MultiStoreId is copied without a null check.
                    dto.ZenrilioId = currency.MultiStoreId;

                    var name = (string)currency.wl_Nazwa;
                    if (!string.IsNullOrEmpty(name))
                    {
                        dto.Name = name;
                    }

                    var symbol = (string)currency.wl_Symbol;
                    if (!string.IsNullOrEmpty(symbol))
                    {
                        dto.Symbol = symbol;
                    }

                    var units = (int?)currency.wl_LiczbaJednostek;
                    if (units.HasValue)
                    {
                        dto.Units = units.Value;
                    }

                    var isActive = (bool?)currency.wl_Aktywna;
                    if (isActive.HasValue)
                    {
                        dto.IsActive = isActive.Value;
                    }

                    currencyDtoApi.Add(dto);
                }

                // The count is logged only when at least one currency was found, so empty runs
                // leave no entry.
                if (currencyDtoApi.Count() > 0)
                {
                    Log.Info("      Liczba walut do dodania/aktualizacji: " + currencyDtoApi.Count());
                }

                return currencyDtoApi;
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                // Callers get null on failure but an empty list when nothing matched, so they must
                // handle both.
                return null;
            }
        }
    }
}
