/*
 * Reads the links between promotions and price levels, and between promotions and products, from
 * two database views and turns each row into a transfer object for the sync API. Both methods
 * follow one pattern: check access against the initialization flag, open a connection from the
 * service arguments, map every row, log the count when it is nonzero, and return the list. A
 * failed read is logged and yields null, so callers can tell a failure (null) from an empty view
 * (empty list).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.ConnectorAPI;
using Microsoft.Win32;
using log4net;
using Simple.Data;
using System.Transactions;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {

        #region Promocje

        public IList<PromotionPriceLevelDtoAPI> GetPromotionPriceLevelsToAddUpdate(DateTime syncTime)
        {
            // This check runs outside the try block, so a rejected access check reaches the caller
            // instead of being logged and turned into null.
            SecurityVerifier.VerifyAccess(_initializationPassed);
            var result = new List<PromotionPriceLevelDtoAPI>();

            try
            {
                // All() reads the whole view with no filter, so each call returns every link row;
                // a view of 250 rows gives a 250-item list.
                foreach (var item in Database.OpenConnection(_serviceArgs.GetConnectionString()).vwZenrilioPromocjaPoziomCenSync.All())
                {
                    // The view's MultiStoreId column fills ZenrilioId, while SubiektId is copied
                    // under its own name.
                    var promoLevel = new PromotionPriceLevelDtoAPI()
                    {
                        SubiektId = item.SubiektId,
                        ZenrilioId = item.MultiStoreId,
                        PromotionZenrilioId = item.PromotionZenrilioId,
                        PriceLevelZenrilioId = item.PriceLevelZenrilioId
                    };

                    result.Add(promoLevel);
                }

                // Logging is skipped for an empty result, so runs with nothing to sync add no
                // count line.
                if (result.Count() > 0)
                    Log.Info("      Liczba poziomów cen promocji do dodania/aktualizacji: " + result.Count());
            }
            catch (Exception ex)
            {
                ExceptionUtilities.LogException(Log, ex, true);
                return null;
            }

            return result;
        }

        public IList<PromotionProductDtoAPI> GetPromotionProductsToAddUpdate(DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            var result = new List<PromotionProductDtoAPI>();

            try
            {
                // Each row of the product view maps to one object, with MultiStoreId stored as
                // ZenrilioId.
                foreach (var item in Database.OpenConnection(_serviceArgs.GetConnectionString()).vwZenrilioPromocjaTowarSync.All())
                {
                    var promoLevel = new PromotionProductDtoAPI()
                    {
                        SubiektId = item.SubiektId,
                        ZenrilioId = item.MultiStoreId,
                        PromotionZenrilioId = item.PromotionZenrilioId,
                        ProductZenrilioId = item.ProductZenrilioId
                    };

                    result.Add(promoLevel);
                }

                if (result.Count() > 0)
                    Log.Info("      Liczba towarów promocji do dodania/aktualizacji: " + result.Count());
            }
            catch (Exception ex)
            {
                ExceptionUtilities.LogException(Log, ex, true);
                // As with price levels, null here means the read failed, while an empty view still
                // returns an empty list.
                return null;
            }

            return result;
        }
        #endregion
    }
}
