/*
 * Records which local catalog rows were sent to the web store by writing remote identifiers and
 * sync times into per-entity synch tables. Most methods check access, hand the pairs to the shared
 * Mark helper with a table name and the mt_SubiektId key column, then log how many pairs were
 * received. Stock amounts take a separate ADO.NET path: one connection for the call and one
 * parameterised UPDATE per pair. Access is always checked outside any try block, so a failed check
 * reaches the caller instead of being logged.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using log4net;
using Simple.Data;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {

        public void MarkFeaturesUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            // Every Mark method refuses to run until initialization has passed, before any
            // database access.
            SecurityVerifier.VerifyAccess(_initializationPassed);
            // Feature identifiers are written to fnx_SlCechaTwSynch, matched through mt_SubiektId;
            // product features in the next method use fnx_CechaTwSynch instead.
            Mark(fids, syncTime, "fnx_SlCechaTwSynch", "mt_SubiektId");
            // The log line is reached only if Mark returns. It counts pairs received, not rows
            // changed, and an empty list logs nothing.
            if (fids.Count() > 0)
                Log.Info("      Liczba cech do oznaczenia: " + fids.Count());
        }
        public void MarkProductFeaturesUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            // Product features go to fnx_CechaTwSynch, while the feature dictionary above goes to
            // fnx_SlCechaTwSynch. The table is named by a string, so the compiler cannot check
            // that the name is correct.
            Mark(fids, syncTime, "fnx_CechaTwSynch", "mt_SubiektId");
            if (fids.Count() > 0)
                Log.Info("      Liczba cech produktów do oznaczenia: " + fids.Count());
        }
        public void MarkWarehousesUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            // Warehouses follow the same pattern as the other Mark calls, with fnx_MagazynSynch as
            // the target table.
            Mark(fids, syncTime, "fnx_MagazynSynch", "mt_SubiektId");
            if (fids.Count() > 0)
                Log.Info("      Liczba magazynów do oznaczenia: " + fids.Count());
        }
        /// <summary>
        /// Stock rows use their own ADO.NET path because the match key is mt_Id rather than the
        /// mt_SubiektId column used by the generic Mark calls.
        /// </summary>
        public void MarkProductAmountsUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            try
            {
                // The using block disposes the connection on exit. All pairs in the batch share
                // this one connection.
                using (var conn = new SqlConnection(_serviceArgs.GetConnectionString()))
                {
                    conn.Open(); // in order to send parameters via command.Parameters.Add use ado.net instead of Simple.Data
                    foreach (var fid in fids)
                    {
                        // This inner try lets a failing pair be logged so the loop can go on to
                        // the next pair.
                        try
                        {
                            // A positive SubiektId means the local row exists and receives the
                            // remote id; zero or negative means the remote item is unlinked, so
                            // the row is matched by its remote id instead.
                            if (fid.SubiektId > 0)
                            {
                                // Example: SubiektId 42 with ZenrilioId 900 links row mt_Id 42 to
                                // 900 and stamps it. This happens only if the row has no change
                                // date or was last changed at or before syncTime. A row changed
                                // later keeps its old link and stays pending.
                                var cmd = new SqlCommand("UPDATE fnx_StanSynch " +
                                        "SET mt_MultiStoreId = @mid, " +
                                        "mt_LastSynchDate = CURRENT_TIMESTAMP " +
                                        "WHERE (mt_LastChangeDate IS NULL OR mt_LastChangeDate <= @date) " +
                                        "AND mt_Id = @sid", conn)
                                {
                                    Parameters =
                                    {
                                        new SqlParameter("@mid", fid.ZenrilioId),
                                        new SqlParameter("@sid", fid.SubiektId),
                                        new SqlParameter("@date", FormatDateToSql(syncTime))
                                    }
                                };
                                // The affected-row count is discarded, so a pair that matches no
                                // row passes without any notice.
                                cmd.ExecuteNonQuery();
                            }
                            else
                            {
                                // Clearing both columns puts the row back into the unsynced state,
                                // so it is picked up again as new.
                                var cmd = new SqlCommand("UPDATE fnx_StanSynch " +
                                        "SET mt_MultiStoreId = NULL, " +
                                        "mt_LastSynchDate = NULL " +
                                        "WHERE (mt_LastChangeDate IS NULL OR mt_LastChangeDate <= @date) " +
                                        "AND mt_MultiStoreId = @mid", conn)
                                {
                                    Parameters =
                                    {
                                        new SqlParameter("@mid", fid.ZenrilioId),
                                        new SqlParameter("@date", FormatDateToSql(syncTime))
                                    }
                                };
                                // An unlinking pair that matches no row is also silent. Only rows
                                // changed after syncTime are protected from being reset.
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors on single pairs are logged and not rethrown.
                            ExceptionUtilities.LogException(Log, ex, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This outer catch handles failures outside the loop, such as opening the
                // connection. In that case no pair is processed, but the count below is still
                // logged.
                ExceptionUtilities.LogException(Log, ex, true);
            }
            // The logged number is the count of pairs received, not of rows actually updated; an
            // empty list logs nothing.
            if (fids.Count() > 0)
                Log.Info("      Liczba ilości produktów do oznaczenia: " + fids.Count());
        }
        public void MarkPicturesUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            // Pictures are marked in fnx_ZdjecieTwSynch through the shared helper.
            Mark(fids, syncTime, "fnx_ZdjecieTwSynch", "mt_SubiektId");
            if (fids.Count() > 0)
                Log.Info("      Liczba zdjęć do oznaczenia: " + fids.Count());
        }
        public void MarkGroupsUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            // fnx_GrupaTwSynch is also the table GetGroupsToDelete queries. What is written here
            // therefore affects which groups that query returns on the next pass.
            Mark(fids, syncTime, "fnx_GrupaTwSynch", "mt_SubiektId");
            if (fids.Count() > 0)
                Log.Info("      Liczba grup do oznaczenia: " + fids.Count());
        }
        public void MarkDocumentCategoriesUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            // Document categories use fnx_KategoriaSynch, keyed by mt_SubiektId like the other
            // generic calls.
            Mark(fids, syncTime, "fnx_KategoriaSynch", "mt_SubiektId");
            if (fids.Count() > 0)
                Log.Info("      Liczba kategorii dokumentów do oznaczenia: " + fids.Count());
        }
        public void MarkVATStakesUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            // VAT rates use fnx_StawkaVatSynch.
            Mark(fids, syncTime, "fnx_StawkaVatSynch", "mt_SubiektId");
            if (fids.Count() > 0)
                Log.Info("      Liczba stawek VAT do oznaczenia: " + fids.Count());
        }
        public void MarkProductsUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            // Products use fnx_TowarSynch. Prices, stock and price levels are marked by their own
            // methods, not here.
            Mark(fids, syncTime, "fnx_TowarSynch", "mt_SubiektId");
            if (fids.Count() > 0)
                Log.Info("      Liczba produktów do oznaczenia: " + fids.Count());
        }
        public void MarkCurrencyUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            // Currencies use fnx_SlWalutaSynch. The message below is logged only when the list is
            // non-empty.
            Mark(fids, syncTime, "fnx_SlWalutaSynch", "mt_SubiektId");
            if (fids.Count() > 0)
                Log.Info("      Liczba walut do oznaczenia: " + fids.Count());
        }
    }
}
