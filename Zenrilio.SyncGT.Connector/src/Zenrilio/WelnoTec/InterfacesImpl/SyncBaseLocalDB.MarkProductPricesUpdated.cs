/*
 * Stamps a sync time on price rows in the fnx_CenaTwSynch table, one pair at a time. Each pair's
 * SubiektId packs two values: its last two decimal digits pick a store slot and the rest is the
 * row key. The slot decides whether the row is found by that key or by searching the ten slot
 * columns for the ZenrilioId. Every entry opens its own connection inside its own try block, so a
 * failing entry is logged and the remaining entries still run. When the list is not empty, the
 * number of entries is logged at the end.
 */
using Zenrilio.ConnectorAPI.Interfaces;
using Simple.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.ConnectorAPI.DTO;
using System.Runtime.CompilerServices;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB
    {

        //ISyncBaseLocalDB_V9
        public void MarkProductPricesUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            // Access is checked once before any entry is processed; each row is stamped with the
            // caller's syncTime, so a price changed after it is still waiting afterwards.
            SecurityVerifier.VerifyAccess(_initializationPassed);
            // A null list throws here, outside the per-entry try block, so no row is touched; an
            // empty list does nothing and logs nothing.
            foreach (var fid in fids)
            {
                try
                {
                    // For example, SubiektId 4203 gives slot 3 and row key 4203/100 = 42, while
                    // 4200 gives slot 0. A negative SubiektId leaves a remainder of zero or below,
                    // so it reaches a case only when it is a multiple of 100.
                    var storeSlot = fid.SubiektId % 100;
                    // Remainders 11 to 99 match no case, so those entries are passed over with no
                    // update and no log line.
                    switch (storeSlot)
                    {
                        // Slot zero carries no usable row key, so the row is located by finding
                        // which of the ten slot columns already holds this ZenrilioId.
                        case 0:
                            dynamic dbconn0 = Database.OpenConnection(_serviceArgs.GetConnectionString());
                            // Simple.Data's Find returns a single record or null, so at most one
                            // row is stamped even if several rows hold this ZenrilioId in their
                            // slot columns.
                            dynamic find0 = dbconn0.fnx_CenaTwSynch.Find(dbconn0.fnx_CenaTwSynch.mt_MultiStoreId1 == fid.ZenrilioId
                                || dbconn0.fnx_CenaTwSynch.mt_MultiStoreId2 == fid.ZenrilioId
                                || dbconn0.fnx_CenaTwSynch.mt_MultiStoreId3 == fid.ZenrilioId
                                || dbconn0.fnx_CenaTwSynch.mt_MultiStoreId4 == fid.ZenrilioId
                                || dbconn0.fnx_CenaTwSynch.mt_MultiStoreId5 == fid.ZenrilioId
                                || dbconn0.fnx_CenaTwSynch.mt_MultiStoreId6 == fid.ZenrilioId
                                || dbconn0.fnx_CenaTwSynch.mt_MultiStoreId7 == fid.ZenrilioId
                                || dbconn0.fnx_CenaTwSynch.mt_MultiStoreId8 == fid.ZenrilioId
                                || dbconn0.fnx_CenaTwSynch.mt_MultiStoreId9 == fid.ZenrilioId
                                || dbconn0.fnx_CenaTwSynch.mt_MultiStoreId10 == fid.ZenrilioId);
                            // Only mt_LastSynchDate is written here; the slot columns keep their
                            // existing values.
                            if (find0 != null && find0.mt_Id != null) dbconn0.fnx_CenaTwSynch.UpdateBymt_Id(mt_Id: find0.mt_Id, mt_LastSynchDate: syncTime);
                            break;
                        // Slots 1 to 10 differ only in which mt_MultiStoreIdN column receives
                        // ZenrilioId, so the slot number must stay equal to the column suffix.
                        case 1:
                            dynamic dbcon1;
                            dbcon1 = Database.OpenConnection(_serviceArgs.GetConnectionString());
                            // The update is keyed by mt_SubiektId alone, so every row sharing that
                            // key gets this ZenrilioId and sync date.
                            dbcon1.fnx_CenaTwSynch.UpdateBymt_SubiektId(mt_SubiektId: fid.SubiektId/100, mt_MultiStoreId1: fid.ZenrilioId, mt_LastSynchDate: syncTime);
                            break;
                        case 2:
                            dynamic dbcon2;
                            dbcon2 = Database.OpenConnection(_serviceArgs.GetConnectionString());
                            // For SubiektId 4202, integer division gives key 42, so this writes
                            // ZenrilioId into mt_MultiStoreId2 of every row whose mt_SubiektId is
                            // 42.
                            dbcon2.fnx_CenaTwSynch.UpdateBymt_SubiektId(mt_SubiektId: fid.SubiektId/100, mt_MultiStoreId2: fid.ZenrilioId, mt_LastSynchDate: syncTime);
                            break;
                        case 3:
                            dynamic dbcon3;
                            dbcon3 = Database.OpenConnection(_serviceArgs.GetConnectionString());
                            dbcon3.fnx_CenaTwSynch.UpdateBymt_SubiektId(mt_SubiektId: fid.SubiektId/100, mt_MultiStoreId3: fid.ZenrilioId, mt_LastSynchDate: syncTime);
                            break;
                        case 4:
                            dynamic dbcon4;
                            dbcon4 = Database.OpenConnection(_serviceArgs.GetConnectionString());
                            dbcon4.fnx_CenaTwSynch.UpdateBymt_SubiektId(mt_SubiektId: fid.SubiektId/100, mt_MultiStoreId4: fid.ZenrilioId, mt_LastSynchDate: syncTime);
                            break;
                        case 5:
                            dynamic dbcon5;
                            dbcon5 = Database.OpenConnection(_serviceArgs.GetConnectionString());
                            dbcon5.fnx_CenaTwSynch.UpdateBymt_SubiektId(mt_SubiektId: fid.SubiektId/100, mt_MultiStoreId5: fid.ZenrilioId, mt_LastSynchDate: syncTime);
                            break;
                        case 6:
                            dynamic dbcon6;
                            dbcon6 = Database.OpenConnection(_serviceArgs.GetConnectionString());
                            dbcon6.fnx_CenaTwSynch.UpdateBymt_SubiektId(mt_SubiektId: fid.SubiektId/100, mt_MultiStoreId6: fid.ZenrilioId, mt_LastSynchDate: syncTime);
                            break;
                        case 7:
                            dynamic dbcon7;
                            dbcon7 = Database.OpenConnection(_serviceArgs.GetConnectionString());
                            dbcon7.fnx_CenaTwSynch.UpdateBymt_SubiektId(mt_SubiektId: fid.SubiektId/100, mt_MultiStoreId7: fid.ZenrilioId, mt_LastSynchDate: syncTime);
                            break;
                        case 8:
                            dynamic dbcon8;
                            dbcon8 = Database.OpenConnection(_serviceArgs.GetConnectionString());
                            dbcon8.fnx_CenaTwSynch.UpdateBymt_SubiektId(mt_SubiektId: fid.SubiektId/100, mt_MultiStoreId8: fid.ZenrilioId, mt_LastSynchDate: syncTime);
                            break;
                        case 9:
                            dynamic dbcon9;
                            dbcon9 = Database.OpenConnection(_serviceArgs.GetConnectionString());
                            dbcon9.fnx_CenaTwSynch.UpdateBymt_SubiektId(mt_SubiektId: fid.SubiektId/100, mt_MultiStoreId9: fid.ZenrilioId, mt_LastSynchDate: syncTime);
                            break;
                        case 10:
                            dynamic dbcon10;
                            dbcon10 = Database.OpenConnection(_serviceArgs.GetConnectionString());
                            // Slot 10 is the highest slot handled; SubiektId 4210 writes
                            // mt_MultiStoreId10 on the rows with key 42.
                            dbcon10.fnx_CenaTwSynch.UpdateBymt_SubiektId(mt_SubiektId: fid.SubiektId/100, mt_MultiStoreId10: fid.ZenrilioId, mt_LastSynchDate: syncTime);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Catching each entry here lets the loop go on to the next pair after a failed
                    // connection, lookup or update.
                    ExceptionUtilities.LogException(Log, ex, true);
                }
            }
            // The count covers every entry passed in, including ones that failed or matched no
            // slot, so it shows the input size rather than the number of rows updated.
            if (fids.Count() > 0)
            {
                Log.Info("      Liczba cen produktów do oznaczenia: " + fids.Count());
            }
        }
    }
}
