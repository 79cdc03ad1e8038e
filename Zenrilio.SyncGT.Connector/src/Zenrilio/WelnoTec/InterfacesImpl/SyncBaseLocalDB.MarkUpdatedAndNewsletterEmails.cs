/*
 * Records sync results in local tables and exchanges newsletter subscription state through
 * fnx_Newsletter. Most Mark*Updated methods run the access check, then pass the ids, sync time, a
 * table name and a key column to the shared Mark helper, and log how many ids they were given.
 * MarkDocumentsUpdated runs its own per-id UPDATE instead. GetChangedNewsletterEmailsZenrilioIds
 * and MarkChangedNewsletterEmailsIdsByZenrilioId share the rule mt_Direction = 0, so the ids read
 * by the first are the rows the second deletes. GetSubscribedEmails and GetUnsubscribedEmails read
 * the newest mt_Direction = 1 row for each email.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using log4net;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6,
       ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {

        #region ISyncBaseLocalDB_V6 Members

        public void MarkCustomFieldsUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            // The check runs before any database work and depends on _initializationPassed, so it
            // must stay the first statement.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Custom fields are matched on mt_SubiektId, unlike the promotion price level and
            // promotion product tables below.
            Mark(fids, syncTime, "fnx_PoleWlasneSynch", "mt_SubiektId");
            // The logged number is the size of the input list, not the number of rows Mark
            // changed; an empty list logs nothing.
            if (fids.Count() > 0)
                Log.Info("      Liczba pól niestandardowych do oznaczenia: " + fids.Count());
        }

        #endregion

        #region ISyncBaseLocalDB_V6 Members

        public void MarkDocumentsUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            try
            {
                // One connection is opened once and reused for every id in the loop.
                using (var sqlConn = new SqlConnection(_serviceArgs.GetConnectionString()))
                {
                    sqlConn.Open();
                    foreach (var fid in fids)
                    {
                        // Each id has its own try, so a failed UPDATE for one id is passed to
                        // LogException and the loop moves on to the next id.
                        try
                        {
                            // Only rows whose mt_LastChangeDate is null or not later than syncTime
                            // are stamped. For example, with syncTime 10:00, a row changed at 9:55
                            // is stamped and a row changed at 10:05 is left unchanged. The stamp
                            // is the server's CURRENT_TIMESTAMP, not syncTime, and rows are
                            // matched on mt_MultiStoreId against the ZenrilioId side of the pair.
                            var sqlCmd = new SqlCommand(
                                "UPDATE fnx_DocSynch SET mt_LastSynchDate = CURRENT_TIMESTAMP WHERE (mt_LastChangeDate IS NULL OR mt_LastChangeDate <= @date) AND mt_MultiStoreId = @mid",
                                sqlConn);
                            sqlCmd.Parameters.Add(new SqlParameter("@mid", fid.ZenrilioId));
                            // syncTime goes through FormatDateToSql before it is used as the
                            // comparison bound for mt_LastChangeDate.
                            sqlCmd.Parameters.Add(new SqlParameter("@date", FormatDateToSql(syncTime)));
                            sqlCmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            ExceptionUtilities.LogException(Log, ex, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch handles failures that the per-id try does not cover, such as
                // building or opening the connection.
                ExceptionUtilities.LogException(Log, ex, true);
            }

            if (fids.Count() > 0)
                Log.Info("      Liczba dokumentów do oznaczenia: " + fids.Count());
        }

        #endregion

        #region ISyncBaseLocalDB_V6 Members

        public void MarkPaymentMethodsUpdated(IList<IdPairAPI> fids, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            Mark(fids, syncTime, "fnx_PlatnoscSynch", "mt_SubiektId");
            if (fids.Count() > 0)
                Log.Info("      Liczba płatności do oznaczenia: " + fids.Count());
        }

        #endregion

        #region ISyncBaseLocalDB_V6 Members

        public void MarkProductVariantGroupsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Variant groups use the same Mark path, against fnx_SlModelTwSynch keyed by
            // mt_SubiektId.
            Mark(zenrilioIds, syncTime, "fnx_SlModelTwSynch", "mt_SubiektId");
            if (zenrilioIds.Count() > 0)
                Log.Info("      Liczba modeli towarów do oznaczenia: " + zenrilioIds.Count());
        }

        #endregion

        #region ISyncBaseLocalDB_V6 Members

        public void MarkProductVariantGroupFeatureKeysUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime)
        {
        }

        #endregion

        public void MarkFeatureKeysUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Feature keys go to their own table and, like most Mark calls here, are keyed by
            // mt_SubiektId.
            Mark(zenrilioIds, syncTime, "fnx_SlWlasciwoscTwSynch", "mt_SubiektId");
            if (zenrilioIds.Count() > 0)
                Log.Info("      Liczba właściwości towarów do oznaczenia: " + zenrilioIds.Count());
        }

        #region ISyncBaseLocalDB_V6 Members

        public void MarkFeatureKeyFeaturesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Feature key to feature links are marked in a separate table from the feature keys
            // themselves.
            Mark(zenrilioIds, syncTime, "fnx_SlWlasciwoscCechaTwSynch", "mt_SubiektId");
            if (zenrilioIds.Count() > 0)
                Log.Info("      Liczba powiązań właściwość-cecha towarów do oznaczenia: " + zenrilioIds.Count());
        }

        #endregion

        #region ISyncBaseLocalDB_V6 Members

        public void MarkCustomersUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Customers take the same path: access check, then Mark, then a count log only when
            // the list is non-empty.
            Mark(zenrilioIds, syncTime, "fnx_KontrahentSklepuSynch", "mt_SubiektId");
            if (zenrilioIds.Count() > 0)
                Log.Info("      Liczba kontrahentów do oznaczenia: " + zenrilioIds.Count());
        }

        #endregion

        #region ISyncBaseLocalDB_V6 Members

        public void MarkPromotionsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            Mark(zenrilioIds, syncTime, "fnx_PromocjaSynch", "mt_SubiektId");
            if (zenrilioIds.Count() > 0)
                Log.Info("      Liczba promocji do oznaczenia: " + zenrilioIds.Count());
        }

        #endregion

        #region ISyncBaseLocalDB_V7 Members

        public void MarkPromotionPriceLevelsUpdated(IList<IdPairAPI> zenrilioIds, DateTime synchTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // This table is keyed by mt_Id instead of mt_SubiektId, so the id pairs are matched
            // against a different column.
            Mark(zenrilioIds, synchTime, "fnx_PromocjaPoziomCenSynch", "mt_Id");
            if (zenrilioIds.Count() > 0)
                Log.Info("      Liczba poziomów cen promocji do oznaczenia: " + zenrilioIds.Count());
        }

        #endregion

        #region ISyncBaseLocalDB_V7 Members

        public void MarkPromotionProductsUpdated(IList<IdPairAPI> zenrilioIds, DateTime synchTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // As with price levels, promotion products are keyed by mt_Id.
            Mark(zenrilioIds, synchTime, "fnx_PromocjaTowarSynch", "mt_Id");
            if (zenrilioIds.Count() > 0)
                Log.Info("      Liczba towarów promocji do oznaczenia: " + zenrilioIds.Count());
        }

        #endregion

        #region ISyncBaseLocalDB_V9 Members

        public void MarkDiscountsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Discounts use the mt_SubiektId key like most other Mark calls.
            Mark(zenrilioIds, syncTime, "fnx_SlRabatSynch", "mt_SubiektId");

            if (zenrilioIds.Count() > 0)
                Log.Info("      Liczba rabatów do oznaczenia: " + zenrilioIds.Count());
        }

        #endregion

        #region ISyncBaseLocalDB_V14 Members

        public void MarkProductAttributesOfPriceComparisonSitesUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Price-comparison attributes are marked in fnx_TowarKodySynch, keyed by mt_SubiektId.
            Mark(zenrilioIds, syncTime, "fnx_TowarKodySynch", "mt_SubiektId");

            if (zenrilioIds.Count() > 0)
                Log.Info("      Liczba atrybutów dla porównywarek do oznaczenia: " + zenrilioIds.Count());
        }

        #endregion

        #region ISyncBaseLocalDB_V16 Members

        /// <returns>kody Newslettera</returns>
        public IList<int> GetChangedNewsletterEmailsZenrilioIds()
        {
            // The list is created before the try, so the caller gets an empty or partial list
            // rather than null when the query fails.
            var changedNewsletterEmailsIds = new List<int>();
            try
            {
                // Simple.Data builds the query dynamically from the table and column names written
                // in the code below.
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
                // Only rows with mt_Direction 0 are collected, which are the same rows
                // MarkChangedNewsletterEmailsIdsByZenrilioId deletes.
                var newsletter = db.fnx_Newsletter.FindAll(db.fnx_Newsletter.mt_Direction == 0);
                foreach (var row in newsletter)
                {
                    // Rows without mt_ZenrilioId are skipped, so they are never returned and never
                    // deleted by id.
                    if (row.mt_ZenrilioId != null)
                    {
                        changedNewsletterEmailsIds.Add(row.mt_ZenrilioId);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionUtilities.LogException(Log, ex, true);
            }
            // If enumeration fails partway, the ids gathered before the failure are still
            // returned.
            return changedNewsletterEmailsIds;
        }

        #endregion

        #region ISyncBaseLocalDB_V16 Members

        /// <summary>
        /// Removes processed download requests so that GetChangedNewsletterEmailsZenrilioIds does not
        /// return them again.
        /// </summary>
        public void MarkChangedNewsletterEmailsIdsByZenrilioId(IList<int> changedNewsletterEmailsZenrilioIds)
        {
            try
            {
                using (var sqlConn = new SqlConnection(_serviceArgs.GetConnectionString()))
                {
                    sqlConn.Open();
                    // The command is rebuilt for each id, and each one runs on the single open
                    // connection.
                    SqlCommand sqlCmd = null;
                    foreach (int zenrilioId in changedNewsletterEmailsZenrilioIds)
                    {
                        // Every direction-0 row carrying this id is deleted, so duplicate requests
                        // for one id are cleared together. An empty list runs no DELETE but still
                        // opens the connection.
                        sqlCmd = new SqlCommand("DELETE FROM fnx_Newsletter WHERE mt_ZenrilioId = @ZenrilioId AND mt_Direction = 0", sqlConn);
                        sqlCmd.Parameters.AddWithValue("@ZenrilioId", zenrilioId);
                        sqlCmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // One failure stops the loop, so ids after the failing one stay in the table and
                // are returned again by the next GetChangedNewsletterEmailsZenrilioIds call.
                ExceptionUtilities.LogException(Log, ex, true);
            }
        }

        #endregion

        #region ISyncBaseLocalDB_V16 Members

        /// <param name="syncTime">data rozpoczęcia synchronizacji</param>
        /// <returns>list of email subscribed to newsletter</returns>
        public IList<TrackingNewsletterDtoAPI> GetSubscribedEmails(DateTime syncTime)
        {
            // On failure the caller gets an empty or partial list, never null.
            var trackingNewsletter = new List<TrackingNewsletterDtoAPI>();
            try
            {
                using (var sqlConn = new SqlConnection(_serviceArgs.GetConnectionString()))
                {
                    // The correlated subquery keeps only the row with the highest mt_Id for each
                    // email. That email is returned only if that newest row has mt_Direction 1 and
                    // mt_DoSubscribe 1. For example, rows 5 (subscribe) and 9 (unsubscribe) for
                    // one address leave only row 9, so the address appears in
                    // GetUnsubscribedEmails instead. If the newest row has direction 0, the
                    // address is in neither list.
                    var sqlCmd = new SqlCommand("SELECT mt_Email FROM fnx_Newsletter nl WHERE mt_Id = " +
                        "(SELECT Max(mt_Id) FROM fnx_Newsletter WHERE mt_Email = nl.mt_Email) AND mt_Direction = 1 AND mt_DoSubscribe = 1", sqlConn);
                    sqlConn.Open();
                    var sqlDataReader = sqlCmd.ExecuteReader();
                    while (sqlDataReader.Read())
                    {
                        // A NULL column comes back as DBNull, whose ToString is an empty string,
                        // so the check below drops it together with blank addresses.
                        var email = sqlDataReader[0].ToString();
                        if (!String.IsNullOrEmpty(email))
                        {
                            trackingNewsletter.Add(new TrackingNewsletterDtoAPI { Email = email });
                        }
                    }
                    // The reader is closed explicitly, and the enclosing using disposes the
                    // connection.
                    sqlDataReader.Close();
                }
            }
            catch (Exception ex)
            {
                ExceptionUtilities.LogException(Log, ex, true);
            }
            return trackingNewsletter;
        }

        /// <param name="syncTime">data rozpoczęcia synchronizacji</param>
        /// <returns>usunięci z listy oczekujących adresy</returns>
        public IList<TrackingNewsletterDtoAPI> GetUnsubscribedEmails(DateTime syncTime)
        {
            // This mirrors GetSubscribedEmails, with an empty list kept as the result if the query
            // throws.
            IList<TrackingNewsletterDtoAPI> trackingNewsletter = new List<TrackingNewsletterDtoAPI>();
            try
            {
                using (var sqlConn = new SqlConnection(_serviceArgs.GetConnectionString()))
                {
                    // This is the same newest-row-per-email rule with mt_DoSubscribe = 0. An
                    // address whose latest direction-1 request was an unsubscribe lands here,
                    // never in both lists.
                    var sqlCmd = new SqlCommand("SELECT mt_Email FROM fnx_Newsletter nl WHERE mt_Id = " +
                                                    "(SELECT Max(mt_Id) FROM fnx_Newsletter WHERE mt_Email = nl.mt_Email) AND mt_Direction = 1 AND mt_DoSubscribe = 0", sqlConn);
                    sqlConn.Open();
                    var sqlDataReader = sqlCmd.ExecuteReader();
                    while (sqlDataReader.Read())
                    {
                        var email = sqlDataReader[0].ToString();
                        // NULL and empty emails are skipped, as in the subscribed list.
                        if (!String.IsNullOrEmpty(email))
                        {
                            trackingNewsletter.Add(new TrackingNewsletterDtoAPI { Email = email });
                        }
                    }
                    sqlDataReader.Close();
                }
            }
            catch (Exception ex)
            {
                ExceptionUtilities.LogException(Log, ex, true);
            }
            return trackingNewsletter;
        }

        #endregion
    }
}
