// Win32 namespaces
using System;
using System.Collections.Generic;
using System.Linq;

// Project namespaces
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;

// References
using Simple.Data;


namespace Zenrilio.WelnoTec.InterfacesImpl {
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {

        /// <summary>
        /// Records which price levels are synced by rewriting the ten nullable slot columns
        /// mt_MultiStoreId1 to mt_MultiStoreId10 in the fnx_ParametrSynch table. The method reads
        /// the first row, copies the slots into locals, and changes them in one of two modes picked
        /// by the first pair's SubiektId: a zero clears the slots holding each pair's ZenrilioId,
        /// and any other value writes the ZenrilioId into the slot numbered by SubiektId. It then
        /// writes all ten slots back together with the current time. Database errors are logged and
        /// swallowed, and the pair count is logged afterwards.
        /// </summary>
        public void MarkPriceLevelsUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // A null list throws here, outside the try, so the exception reaches the caller. An
            // empty list returns before any connection is opened and without the count log.
            if (fids.Count == 0)
            {
                // Nie ma co aktualizowac
                return;
            }


            try
            {
                // The connection is a Simple.Data dynamic object, so table and column names below
                // are resolved at run time.
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // No ordering is given, so this is whichever row comes back first. If the table is
                // empty, row is null, the member reads below throw, and the catch logs the error
                // with no update made.
                var row = db.fnx_ParametrSynch.All().FirstOrDefault();

                // Slots are copied into locals so that any slot no pair touches is written back
                // with its old value.
                int? mt_MultiStoreId1 = row.mt_MultiStoreId1;
                int? mt_MultiStoreId2 = row.mt_MultiStoreId2;
                int? mt_MultiStoreId3 = row.mt_MultiStoreId3;
                int? mt_MultiStoreId4 = row.mt_MultiStoreId4;
                int? mt_MultiStoreId5 = row.mt_MultiStoreId5;
                int? mt_MultiStoreId6 = row.mt_MultiStoreId6;
                int? mt_MultiStoreId7 = row.mt_MultiStoreId7;
                int? mt_MultiStoreId8 = row.mt_MultiStoreId8;
                int? mt_MultiStoreId9 = row.mt_MultiStoreId9;
                int? mt_MultiStoreId10 = row.mt_MultiStoreId10;

                // Only the first pair sets the mode for the whole list. For example, [(0, 7), (3,
                // 9)] runs in clear mode: the slot holding 7 and the slot holding 9 are both
                // cleared, and the 3 is ignored.
                if (fids[0].SubiektId == 0)
                {
                    // tutaj logika podmiany, gdy SubiektCenaId==0

                    foreach (var fid in fids)
                    {
                        // Only the first slot holding this ZenrilioId is cleared. If the same
                        // ZenrilioId sits in two slots, the later one keeps it.
                        if (mt_MultiStoreId1 == fid.ZenrilioId)
                        {
                            mt_MultiStoreId1 = null;
                        }
                        else if (mt_MultiStoreId2 == fid.ZenrilioId)
                        {
                            mt_MultiStoreId2 = null;
                        }
                        else if (mt_MultiStoreId3 == fid.ZenrilioId)
                        {
                            mt_MultiStoreId3 = null;
                        }
                        else if (mt_MultiStoreId4 == fid.ZenrilioId)
                        {
                            mt_MultiStoreId4 = null;
                        }
                        else if (mt_MultiStoreId5 == fid.ZenrilioId)
                        {
                            mt_MultiStoreId5 = null;
                        }
                        else if (mt_MultiStoreId6 == fid.ZenrilioId)
                        {
                            mt_MultiStoreId6 = null;
                        }
                        else if (mt_MultiStoreId7 == fid.ZenrilioId)
                        {
                            mt_MultiStoreId7 = null;
                        }
                        else if (mt_MultiStoreId8 == fid.ZenrilioId)
                        {
                            mt_MultiStoreId8 = null;
                        }
                        else if (mt_MultiStoreId9 == fid.ZenrilioId)
                        {
                            mt_MultiStoreId9 = null;
                        }
                        else if (mt_MultiStoreId10 == fid.ZenrilioId)
                        {
                            mt_MultiStoreId10 = null;
                        }
                    }
                }
                else
                {
                    // tutaj logika jak bylo

                    foreach (var fid in fids)
                    {
                        // SubiektId picks the slot, and values outside 1 to 10 are skipped. If two
                        // pairs name the same slot, the later one wins: (2, 15) then (2, 20)
                        // leaves slot 2 at 20.
                        if (fid.SubiektId == 1)
                        {
                        mt_MultiStoreId1 = fid.ZenrilioId;
                        }
                        else if (fid.SubiektId == 2)
                        {
                            mt_MultiStoreId2 = fid.ZenrilioId;
                        }
                        else if (fid.SubiektId == 3)
                        {
                            mt_MultiStoreId3 = fid.ZenrilioId;
                        }
                        else if (fid.SubiektId == 4)
                        {
                            mt_MultiStoreId4 = fid.ZenrilioId;
                        }
                        else if (fid.SubiektId == 5)
                        {
                            mt_MultiStoreId5 = fid.ZenrilioId;
                        }
                        else if (fid.SubiektId == 6)
                        {
                            mt_MultiStoreId6 = fid.ZenrilioId;
                        }
                        else if (fid.SubiektId == 7)
                        {
                            mt_MultiStoreId7 = fid.ZenrilioId;
                        }
                        else if (fid.SubiektId == 8)
                        {
                            mt_MultiStoreId8 = fid.ZenrilioId;
                        }
                        else if (fid.SubiektId == 9)
                        {
                            mt_MultiStoreId9 = fid.ZenrilioId;
                        }
                        else if (fid.SubiektId == 10)
                        {
                            mt_MultiStoreId10 = fid.ZenrilioId;
                        }
                    }
                }


                // UpdateAll has no filter, so every row in the table gets these values, including
                // slots that did not change. mt_LastSynchDate is set to local DateTime.Now.
                db.fnx_ParametrSynch.UpdateAll(
                    mt_MultiStoreId1: mt_MultiStoreId1,
                    mt_MultiStoreId2: mt_MultiStoreId2,
                    mt_MultiStoreId3: mt_MultiStoreId3,
                    mt_MultiStoreId4: mt_MultiStoreId4,
                    mt_MultiStoreId5: mt_MultiStoreId5,
                    mt_MultiStoreId6: mt_MultiStoreId6,
                    mt_MultiStoreId7: mt_MultiStoreId7,
                    mt_MultiStoreId8: mt_MultiStoreId8,
                    mt_MultiStoreId9: mt_MultiStoreId9,
                    mt_MultiStoreId10: mt_MultiStoreId10,
                    mt_LastSynchDate: DateTime.Now
                    );




            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller cannot tell whether the slots were
                // saved.
                Log.LogException(ex, true);
            }


            if(fids.Count() > 0)
            {
                // This count is logged even when the update above failed.
                Log.Info("      Liczba poziomów cen do oznaczenia: " + fids.Count());
            }
        }
    }






}
