/*
 * Finds a local document by an external order id and writes sync marks onto synchronisation
 * tables. GetProperExistingOrderId returns the document's dok_Id only when the stored external id
 * matches the one asked for. The private Mark method walks id pairs over one shared SqlConnection:
 * a positive SubiektId links a row to its ZenrilioId, and otherwise rows already holding that
 * ZenrilioId are unlinked. The public entry points run the access check first, then update a
 * table. Database errors are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using log4net;
using Simple.Data;
using Zenrilio.SyncGT.Connector.Security;
using System.Data.SqlClient;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    /// <summary>
    /// Implementacja interfejsu ISyncBaseLocalDB
    /// </summary>
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, IDisposable
    {

        /// <summary>
        /// Taka metoda powinna byc zaimplementowana do szybkiego(!) sprawdzenia, czy cechy
        /// dokumentu sie zgadzaja
        /// </summary>
        public int? GetProperExistingOrderId(int phoenixOrderId)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            try
            {
                // Simple.Data turns FindBydok_TorrorexId into a lookup on that column and yields
                // one row, or null when nothing matches.
                dynamic gtDocument = Database.OpenConnection(_serviceArgs.GetConnectionString()).dok__Dokument.FindBydok_TorrorexId(phoenixOrderId);

                // Checking for null before each cast keeps a row with empty columns from throwing.
                // For example, order 42 with dok_TorrorexId 42 and dok_Id 7 returns 7.
                if (gtDocument != null && gtDocument.dok_TorrorexId != null && (int)gtDocument.dok_TorrorexId == phoenixOrderId && gtDocument.dok_Id != null)
                {
                    return (int)gtDocument.dok_Id;
                }
            }
            catch (Exception ex)
            {
                // A failed query ends in the same null as a missing document, so the caller cannot
                // tell the two apart.
                Log.LogException(ex, true);
            }

            return null;
        }


        /// <summary>
        /// Each pair is handled on its own, so one failing UPDATE does not stop the other pairs.
        /// </summary>
        private void Mark(IList<IdPairAPI> fids, DateTime syncTime, string table, string subiektKeyColumn = "mt_SubiektId")
        {
            try
            {
                using (SqlConnection sql = new SqlConnection(_serviceArgs.GetConnectionString()))
                {
                    sql.Open();

                    foreach (IdPairAPI fid in fids)
                    {
                        try
                        {
                            if (fid.SubiektId > 0)
                            {
                                // Rows unchanged since syncTime get the link and a sync stamp from
                                // the server clock. For example, with syncTime 10:00, a row
                                // changed at 09:59 or never changed is stamped here.
                                var command = new SqlCommand("UPDATE " + table + " SET mt_MultiStoreId = @mid, mt_LastSynchDate = CURRENT_TIMESTAMP " +
                                                    "WHERE (mt_LastChangeDate IS NULL OR mt_LastChangeDate <= @date) AND " + subiektKeyColumn + " = @sid", sql);

                                command.Parameters.Add(new SqlParameter("@mid", fid.ZenrilioId));
                                command.Parameters.Add(new SqlParameter("@sid", fid.SubiektId));
                                command.Parameters.Add(new SqlParameter("@date", FormatDateToSql(syncTime)));

                                command.ExecuteNonQuery();


                                // This condition is the exact opposite of the first one, so each
                                // matching row gets only one of the two updates. A row changed at
                                // 10:01 gets the link but keeps its old mt_LastSynchDate.
                                command = new SqlCommand("UPDATE " + table + " SET mt_MultiStoreId = @mid " +
                                                    "WHERE (mt_LastChangeDate IS NOT NULL AND mt_LastChangeDate > @date) AND " + subiektKeyColumn + " = @sid", sql);

                                command.Parameters.Add(new SqlParameter("@mid", fid.ZenrilioId));
                                command.Parameters.Add(new SqlParameter("@sid", fid.SubiektId));
                                command.Parameters.Add(new SqlParameter("@date", FormatDateToSql(syncTime)));

                                command.ExecuteNonQuery();
                            }
                            else
                            {
                                // With no usable SubiektId, rows are matched by their current
                                // link. Rows changed after syncTime keep their link.
                                new SqlCommand("UPDATE " + table + " SET mt_MultiStoreId = NULL, mt_LastSynchDate = NULL " +
                                                "WHERE (mt_LastChangeDate IS NULL OR mt_LastChangeDate <= @date) AND mt_MultiStoreId = @mid", sql)
                                {
                                    Parameters = {
                                                    new SqlParameter("@mid", fid.ZenrilioId),
                                                    new SqlParameter("@date", FormatDateToSql(syncTime))
                                                }
                                }.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.LogException(ex, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when the connection cannot be opened, in which case no pair is marked.
                Log.LogException(ex, true);
            }
        }

        public void MarkCompanyUpdated(int fid, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            try
            {
                // UpdateAll gets no filter here, so fid and the local clock time go to every row
                // of fnx_FirmaSynch. syncTime is not used.
                Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx_FirmaSynch.UpdateAll(
                    mt_MultiStoreId: fid, mt_LastSynchDate: DateTime.Now);
                Log.Info("      Liczba firm do oznaczenia: " + 1);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }
        }

        public void MarkProducersUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Producers are marked in fnx_KontrahentSynch, keyed on mt_SubiektId. The count is
            // logged only for a non-empty list.
            Mark(fids, syncTime, "fnx_KontrahentSynch", "mt_SubiektId");

            if (fids.Count() > 0)
            {
                Log.Info("      Liczba producentów do oznaczenia: " + fids.Count());
            }
        }
    }
}
