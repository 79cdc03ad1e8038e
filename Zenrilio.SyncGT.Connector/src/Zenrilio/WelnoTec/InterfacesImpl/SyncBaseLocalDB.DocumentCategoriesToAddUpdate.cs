/*
 * Reads document categories whose StateId is 1 or 2 from the vwZenrilioKategoriaSync view and maps
 * each row into a DocumentCategoryDtoAPI. The access check runs first, then the query, mapping and
 * count logging. The result is a list, or null on failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Zenrilio.ConnectorAPI;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6,
        ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        #region Pola składowe


        #endregion

        public IList<DocumentCategoryDtoAPI> GetDocumentCategoriesToAddUpdate(DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            var result = new List<DocumentCategoryDtoAPI>();

            try
            {
                // Simple.Data's dynamic API turns the OR expression into one filter, so a single
                // FindAll returns both states.
                dynamic db = Database.OpenConnection(_serviceArgs.GetConnectionString());
                dynamic dt = db.vwZenrilioKategoriaSync.FindAll(
                    db.vwZenrilioKategoriaSync.StateId == 1 ||
                    db.vwZenrilioKategoriaSync.StateId == 2);
                foreach (var item in dt)
                {
                    var docCategory = new DocumentCategoryDtoAPI();
                    // When SubiektId is null, the DTO keeps its default value.
                    int? subiektId = item.SubiektId;
                    if (subiektId != null)
                    {
                        docCategory.SubiektId = (int) subiektId;
                    }
                    // MultiStoreId maps to ZenrilioId and may stay null.
                    docCategory.ZenrilioId = (int?) item.MultiStoreId;
                    string catName = item.kat_Nazwa;
                    // Null or empty names are skipped, so Name keeps the DTO's default.
                    if (!String.IsNullOrEmpty(catName))
                    {
                        docCategory.Name = catName;
                    }
                    string subCatName = item.kat_Podtytul;
                    if (!String.IsNullOrEmpty(subCatName))
                    {
                        docCategory.SubName = subCatName;
                    }
                    result.Add(docCategory);
                }
                // Logging happens only when at least one row was found.
                if (result.Count() > 0) Log.Info("      Liczba kategorii dokumentów do dodania/aktualizacji: " + result.Count());
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                // Callers can tell a failure (null) from a run with no rows (empty list).
                return null;
            }
            return result;
        }

    }
}
