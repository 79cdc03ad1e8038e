/*
 * Reads product feature rows whose state is 1 or 2 from a local database view and turns each one
 * into a DTO for the sync layer. The single method checks access first, opens a connection with
 * the service's connection string, maps the row ids onto the DTO, logs how many it found, and
 * returns null instead of throwing when the query or mapping fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using log4net;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, IDisposable
    {

        #region public IList<ProductFeatureDtoAPI> GetProductFeaturesToAddUpdate(DateTime syncTime)

        public IList<ProductFeatureDtoAPI> GetProductFeaturesToAddUpdate(DateTime syncTime)
        {
            // This check sits outside the try, so if it throws, the exception reaches the caller
            // instead of becoming a null result.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var productFeatures = new List<ProductFeatureDtoAPI>();
            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // Only rows with StateId 1 or 2 are read.
                var rcFeatures = db.vwZenrilioCechaTw.FindAll(db.vwZenrilioCechaTw.StateId == 1 ||
                    db.vwZenrilioCechaTw.StateId == 2);

                foreach (var feature in rcFeatures)
                {
                    // The V2 type is added to a list of ProductFeatureDtoAPI, so it must derive
                    // from that type.
                    var productFeature = new ProductFeatureDtoAPI_V2();
                    // A null id leaves the DTO property at its default rather than failing the
                    // row; the ids below are handled the same way.
                    int? subiektId = feature.SubiektId;
                    if (subiektId != null)
                        productFeature.SubiektId = subiektId.Value;

                    // MultiStoreId is assigned directly, with no null check.
                    productFeature.ZenrilioId = feature.MultiStoreId;

                    int? zenrilioProductId = feature.ProductMultiStoreId;
                    if (zenrilioProductId != null)
                        productFeature.ZenrilioProductId = zenrilioProductId.Value;

                    int? zenrilioFeatureId = feature.ProductAttributeMultiStoreId;
                    if (zenrilioFeatureId != null)
                        productFeature.ZenrilioFeatureId = zenrilioFeatureId.Value;

                    int? zenrilioFeatureKeyId = feature.ZenrilioFeatureKeyId;
                    if (zenrilioFeatureKeyId != null)
                        productFeature.ZenrilioFeatureKeyId = zenrilioFeatureKeyId.Value;

                    productFeatures.Add(productFeature);
                }
                
                // The count is logged only when at least one feature was found.
                if (productFeatures.Count() > 0)
                    Log.Info("      Liczba cech produktów do dodania/aktualizacji: " + productFeatures.Count());
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                // Callers get null on any exception but an empty list when no rows match, so they
                // must tell the two apart.
                return null;
            }

            return productFeatures;
        }
        #endregion


    }
}
