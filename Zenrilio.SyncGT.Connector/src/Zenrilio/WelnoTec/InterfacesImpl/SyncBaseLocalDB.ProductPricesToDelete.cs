/*
 * Gathers the values of the ten mt_MultiStoreId columns from every fnx_CenaTwSynch row in state 3
 * that changed since its last sync, and returns them as one list. The query runs through
 * Simple.Data's dynamic API. The count is logged only when the list is non-empty. A failure is
 * passed to the exception logger instead of to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using log4net;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
    public IList<int> GetProductPricesToDelete(DateTime syncTime)
    {
      SecurityVerifier.VerifyAccess(_initializationPassed);
      // Created before the try, so a failed query still leaves a list to return.
      List<int> productPricesToDelete = new List<int>();
      try
      {
        dynamic db = Database.OpenConnection(_serviceArgs.GetConnectionString());
        // A row qualifies if it was never synced (mt_LastSynchDate is null) or was synced at or
        // before its last change, and its mt_StateId is 3. For example, a sync at 10:00 and a
        // change at 10:05 qualifies; a sync at 10:10 and a change at 10:05 does not.
        foreach (dynamic row in db.fnx_CenaTwSynch.FindAll((db.fnx_CenaTwSynch.mt_LastSynchDate == null || db.fnx_CenaTwSynch.mt_LastSynchDate <= db.fnx_CenaTwSynch.mt_LastChangeDate) && db.fnx_CenaTwSynch.mt_StateId == 3))
        {
          // Null columns are skipped, so one row adds zero to ten entries. Duplicates across rows
          // are kept.
          int? storeId = (int?) row.mt_MultiStoreId1;
          if (storeId.HasValue)
            productPricesToDelete.Add(storeId.Value);
          storeId = (int?) row.mt_MultiStoreId2;
          if (storeId.HasValue)
            productPricesToDelete.Add(storeId.Value);
          storeId = (int?) row.mt_MultiStoreId3;
          if (storeId.HasValue)
            productPricesToDelete.Add(storeId.Value);
          storeId = (int?) row.mt_MultiStoreId4;
          if (storeId.HasValue)
            productPricesToDelete.Add(storeId.Value);
          storeId = (int?) row.mt_MultiStoreId5;
          if (storeId.HasValue)
            productPricesToDelete.Add(storeId.Value);
          storeId = (int?) row.mt_MultiStoreId6;
          if (storeId.HasValue)
            productPricesToDelete.Add(storeId.Value);
          storeId = (int?) row.mt_MultiStoreId7;
          if (storeId.HasValue)
            productPricesToDelete.Add(storeId.Value);
          storeId = (int?) row.mt_MultiStoreId8;
          if (storeId.HasValue)
            productPricesToDelete.Add(storeId.Value);
          storeId = (int?) row.mt_MultiStoreId9;
          if (storeId.HasValue)
            productPricesToDelete.Add(storeId.Value);
          storeId = (int?) row.mt_MultiStoreId10;
          if (storeId.HasValue)
            productPricesToDelete.Add(storeId.Value);
        }
        if (productPricesToDelete.Count<int>() > 0)
          Log.Info(string.Concat("      Liczba cen produktów do usunięcia: ", productPricesToDelete.Count<int>()));
      }
      catch (Exception ex)
      {
        // If this call returns, the method returns the entries gathered before the failure,
        // possibly none.
        ExceptionUtilities.LogException(Log, ex, true);
      }
      return productPricesToDelete;
    }
    }
}
