/*
 * Reads product variant groups waiting to be added or updated from a local database view and maps
 * each row into a DTO list. Any exception is logged and turned into a null result, so callers must
 * tell null (failure) from an empty list (nothing to sync).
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

        public IList<ProductVariantGroupDtoAPI> GetProductVariantGroupsToAddUpdate(DateTime syncTime)
        {
            // This check sits outside the try, so anything it throws reaches the caller instead of
            // becoming a null result.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var result = new List<ProductVariantGroupDtoAPI>();

            try
            {
                dynamic db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // Only rows whose StateId is 1 or 2 are read.
                dynamic groups = db.vwZenrilioSlModelTwSync.FindAll(db.vwZenrilioSlModelTwSync.StateId == 1 || db.vwZenrilioSlModelTwSync.StateId == 2);

                foreach (dynamic row in groups)
                {
                    var dto = new ProductVariantGroupDtoAPI();

                    // A null SubiektId leaves the DTO's default, while ZenrilioId below takes the
                    // nullable value as is.
                    int? subiektId = row.SubiektId;
                    if (subiektId != null) dto.SubiektId = subiektId.Value;

                    int? multiStoreId = row.MultiStoreId;
                    dto.ZenrilioId = multiStoreId;

                    string Nazwa = row.Nazwa;
                    // A null or empty name leaves Name unset.
                    if (!string.IsNullOrEmpty(Nazwa)) dto.Name = Nazwa;

                    result.Add(dto);
                }

                if (result.Count() > 0)
                {
                    Log.Info("      Liczba modeli towarów do dodania/aktualizacji: " + result.Count());
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, true);
                return null;
            }
            return result;
        }

        public IList<ProductVariantGroupFeatureKeyDtoAPI> GetProductVariantGroupFeatureKeysToAddUpdate(DateTime syncTime)
        {
            return new List<ProductVariantGroupFeatureKeyDtoAPI>();
        }
    }
}
