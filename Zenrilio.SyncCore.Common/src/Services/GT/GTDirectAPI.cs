/*
 * Writes sync results back to the local database. For each id pair it stores the remote id on the
 * matching row and, where the row is unchanged, the sync time; for a pair without a local id it
 * clears the link instead. MarkDiscountsUpdated calls MarkChangesSaved for the discount table.
 * Errors are caught both for each pair and for the connection as a whole, and are passed to
 * Log.LogException.
 */
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.Core.Infrastructure.ExtensionMethods;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.ServiceArguments;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Zenrilio.SyncCore.Common.Services.GT
{
    public class GTDirectAPI : IDirectAPI
    {
        private readonly SyncLaunchArgs _syncLaunchArgs;
        private readonly IProductDBApi _productDBApi;

        private static readonly ILog Log = LogManager.GetLogger(typeof(GTDirectAPI));

        public GTDirectAPI(SyncLaunchArgs syncLaunchArgs, IProductDBApi productDBApi)
        {
            this._syncLaunchArgs = syncLaunchArgs;
            this._productDBApi = productDBApi;
        }

        public void MarkDiscountsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime)
        {
            MarkChangesSaved(zenrilioIds, syncTime, "fnx_SlRabatSynch", "mt_SubiektId");

            // The count is logged after the update, and only when the list is non-empty. An empty
            // list still opens a connection inside MarkChangesSaved.
            if (zenrilioIds.Count() > 0)
            {
                Log.Info("      Liczba rabatów do oznaczenia: " + zenrilioIds.Count());
            }
        }

        /// <summary>
        /// Every pair runs its own commands on one open connection, without a transaction. A
        /// failure on one pair is logged, earlier pairs stay updated, and the loop moves on to the
        /// next pair.
        /// </summary>
        private void MarkChangesSaved(IList<IdPairAPI> fids, DateTime syncTime, string table, string subiektKeyColumn = "mt_SubiektId")
        {
            try
            {
                using (var conn = new SqlConnection(_syncLaunchArgs.GetConnectionString()))
                {
                    conn.Open();
                    foreach (var pair in fids)
                    {
                        try
                        {
                            // A positive SubiektId finds the row by its local key. The two updates
                            // split on the change date. For example, with syncTime 10:00, a row
                            // last changed at 09:50 gets both the remote id and mt_LastSynchDate.
                            // A row changed at 10:05 gets only the id, so its later change is not
                            // marked as synced.
                            if (pair.SubiektId > 0)
                            {
                                new SqlCommand(
                                        "UPDATE " + table + " SET mt_MultiStoreId = @mid, mt_LastSynchDate = CURRENT_TIMESTAMP WHERE (mt_LastChangeDate IS NULL OR mt_LastChangeDate <= @date) AND " + subiektKeyColumn + " = @sid", conn)
                                { Parameters = { new SqlParameter("@mid", pair.ZenrilioId), new SqlParameter("@sid", pair.SubiektId), new SqlParameter("@date", FormatDateToSql(syncTime)) } }.ExecuteNonQuery();
                                new SqlCommand(
                                        "UPDATE " + table + " SET mt_MultiStoreId = @mid WHERE (mt_LastChangeDate IS NOT NULL AND mt_LastChangeDate > @date) AND " + subiektKeyColumn + " = @sid", conn)
                                { Parameters = { new SqlParameter("@mid", pair.ZenrilioId), new SqlParameter("@sid", pair.SubiektId), new SqlParameter("@date", FormatDateToSql(syncTime)) } }.ExecuteNonQuery();
                            }
                            else
                            {
                                // When the local id is zero or negative, the row is found by its
                                // remote id. Its link and sync date are cleared, unless the row
                                // changed after syncTime.
                                new SqlCommand(
                                        "UPDATE " + table + " SET mt_MultiStoreId = NULL, mt_LastSynchDate = NULL WHERE (mt_LastChangeDate IS NULL OR mt_LastChangeDate <= @date) AND mt_MultiStoreId = @mid", conn)
                                { Parameters = { new SqlParameter("@mid", pair.ZenrilioId), new SqlParameter("@date", FormatDateToSql(syncTime)) } }.ExecuteNonQuery();
                            }
                        }
                        catch(Exception ex)
                        {
                            Log.LogException(ex, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }
        }

        /// <summary>
        /// Produces the yyyy-MM-ddTHH:mm:ss.fff form with zero padding; for example, hour 5 and
        /// millisecond 45 become "05" and "045". The string is built from integer parts, so the
        /// current culture cannot change the digits or separators, and SQL Server reads this ISO
        /// 8601 form regardless of its language setting.
        /// </summary>
        private string FormatDateToSql(DateTime syncTime)
        {
            return syncTime.Year.ToString("D4") + "-"
                                + syncTime.Month.ToString("D2") + "-"
                                + syncTime.Day.ToString("D2") + "T"
                                + syncTime.Hour.ToString("D2") + ":"
                                + syncTime.Minute.ToString("D2") + ":"
                                + syncTime.Second.ToString("D2") + "."
                                + syncTime.Millisecond.ToString("D3");
        }
    }
}
