/*
 * Reads stock amounts for products from a database view and turns each row into a
 * ProductAmountDtoAPI for the sync connector. Access is checked first, then only rows with StateId
 * 1 or 2 are mapped, with nullable columns copied only when they hold a value. Any exception is
 * logged and turns the whole result into null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using log4net;
using Simple.Data;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
   public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
   {
      #region Private Fields


      #endregion Private Fields

      #region Public Methods

      public IList<ProductAmountDtoAPI> GetProductAmountsToAddUpdate(DateTime syncTime)
      {
        // Runs before the connection opens, so no database work happens unless the access check
        // passes.
        SecurityVerifier.VerifyAccess(_initializationPassed);

         var productAmounts = new List<ProductAmountDtoAPI>();

         try
         {
            dynamic db = Database.OpenConnection(_serviceArgs.GetConnectionString());

            // The filter keeps only rows whose StateId is 1 or 2; other states never reach the
            // loop.
            var table = db.vwZenrilioStanSync.FindAll(db.vwZenrilioStanSync.StateId == 1 || db.vwZenrilioStanSync.StateId == 2);

            foreach (var ilosc in table)
            {
               var productAmount = new ProductAmountDtoAPI();
               int? good_id;
               good_id = ilosc.SubiektId;
               // When the column is null, SubiektId keeps whatever value a new ProductAmountDtoAPI
               // gives it, and so do the warehouse, product and amount fields below.
               if (good_id.HasValue)
               {
                  productAmount.SubiektId = good_id.Value;
               }

               // ZenrilioId is assigned directly from a nullable cast, so a null column stays null
               // here.
               productAmount.ZenrilioId = (int?)ilosc.MultiStoreId;
               int? multiMagId;
               multiMagId = ilosc.mt_MultiStoreWareHouseId;
               if (multiMagId.HasValue)
               {
                  productAmount.ZenrilioWarehouseId = multiMagId.Value;
               }

               int? wariantId;
               wariantId = ilosc.mt_MultiStoreTowarId;
               if (wariantId.HasValue)
               {
                  productAmount.ZenrilioProductId = wariantId.Value;
               }

               decimal? amount;
               amount = ilosc.st_Stan;
               if (amount.HasValue)
               {
                  productAmount.Amount = amount.Value;
               }

               productAmounts.Add(productAmount);
            }

            // With no matching rows the list stays empty and nothing is logged.
            if (productAmounts.Count() > 0)
            {
               Log.Info("      Liczba ilości produktów do dodania/aktualizacji: " + productAmounts.Count());
            }
         }
         catch (Exception ex)
         {
            Log.LogException(ex, true);
            // Callers get null on failure but an empty list when nothing matched, and must tell
            // the two apart.
            return null;
         }

         return productAmounts;
      }

      #endregion Public Methods
   }
}
