/*
 * Reads from the GT sync database the changes still waiting to be sent to the store: store ids of
 * deleted features, product prices per price level, and one page of product pictures. A row counts
 * as waiting when its mt_LastSynchDate is null or not later than its mt_LastChangeDate. The
 * feature query goes through Simple.Data; the other two use plain ADO.NET commands. Each method
 * checks access first, logs a count when there is anything to send, and logs and swallows any
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        /// <summary>
        /// Identyfikatory w sklepie cech usuniętych w programie GT (stan 3), których usunięcia jeszcze nie wysłano.
        /// </summary>
        public IList<int> GetFeaturesToDelete(DateTime syncTime)
        {
            // This call sits outside the try, so whatever it throws reaches the caller instead of
            // being logged.
            SecurityVerifier.VerifyAccess(_initializationPassed);
            List<int> featuresToDelete = new List<int>();
            try
            {
                // Simple.Data resolves db.fnx_SlCechaTwSynch and its columns by name at run time,
                // so a wrong column name fails only when the query runs.
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // The <= makes a row changed at the very moment of its last sync still count as
                // waiting; rows with no store id are left out, as there is nothing in the store to
                // delete.
                var features = db.fnx_SlCechaTwSynch.FindAll((db.fnx_SlCechaTwSynch.mt_LastSynchDate == null || db.fnx_SlCechaTwSynch.mt_LastSynchDate <= db.fnx_SlCechaTwSynch.mt_LastChangeDate)
                        && db.fnx_SlCechaTwSynch.mt_StateId == 3 && db.fnx_SlCechaTwSynch.mt_MultiStoreId != null)
                    .Select(db.fnx_SlCechaTwSynch.mt_MultiStoreId);

                foreach (dynamic item in features)
                {
                    // item.mt_MultiStoreId is dynamic and is converted to int on Add; a value that
                    // cannot convert throws and lands in the catch below.
                    featuresToDelete.Add(item.mt_MultiStoreId);
                }

                if (featuresToDelete.Count() > 0)
                {
                    Log.Info("      Liczba cech do usunięcia: " + featuresToDelete.Count());
                }
            }
            catch (Exception exc)
            {
                // Unlike the price and picture methods, a failure here returns the ids collected
                // before it, possibly none, rather than null.
                Log.LogException(exc, true);
            }
            return featuresToDelete;
        }

        /// <summary>
        /// Ceny towarów będących w sklepie, zmienione od ostatniej synchronizacji: po jednej na każdy poziom cen
        /// w PLN, który jest w sklepie i na którym towar ma cenę. SubiektId = tc_Id * 100 + numer poziomu (tak jak czyta go MarkProductPricesUpdated).
        /// </summary>
        public IList<ProductPriceDtoAPI> GetProductPricesToAddUpdate(DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            List<ProductPriceDtoAPI> prices = new List<ProductPriceDtoAPI>();
            try
            {
                // The using also closes the connection on the early return of an empty list below.
                using (var conn = new SqlConnection(_serviceArgs.GetConnectionString()))
                {
                    conn.Open();

                    // Poziomy cen wysyłane do sklepu (jak w GetPriceLevelsToAddUpdate): nazwane, w PLN, już w sklepie.
                    var levels = new Dictionary<int, int>();
                    // Only the first row of the settings view is read; its columns for levels 1 to
                    // 10 are found by suffixing the level number.
                    using (var reader = new SqlCommand("SELECT * FROM vwZenrilioParametrSync", conn).ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            for (int level = 1; level <= 10; level++)
                            {
                                string name = reader["twp_NazwaCeny" + level] as string;
                                string waluta = reader["twp_WalutaCeny" + level] as string;
                                object levelId = reader["MultiStoreId" + level];
                                // The as string casts give null for DBNull, so a level with no
                                // name or currency is skipped. Example: level 2 named, currency
                                // "PLN", MultiStoreId 17 gives levels[2] = 17.
                                if (!string.IsNullOrEmpty(name) && waluta == "PLN" && !(levelId is DBNull))
                                {
                                    levels[level] = Convert.ToInt32(levelId);
                                }
                            }
                        }
                    }

                    var currencyCmd = new SqlCommand("SELECT w.mt_MultiStoreId FROM fnx_SlWalutaSynch w JOIN sl_Waluta s ON s.wl_Id = w.mt_SubiektId " +
                        "WHERE s.wl_Symbol = @symbol AND w.mt_MultiStoreId IS NOT NULL", conn);
                    currencyCmd.Parameters.AddWithValue("@symbol", "PLN");
                    // ExecuteScalar gives null when PLN has no row with a store id.
                    object currencyId = currencyCmd.ExecuteScalar();
                    // With no level to send or no PLN currency in the store no price can be built,
                    // so an empty list, not null, is returned without querying prices.
                    if (levels.Count == 0 || currencyId == null)
                    {
                        return prices;
                    }

                    // Joins each waiting price row to its tw_Cena values and to its product's sync
                    // row; the product's store id is renamed ProductMultiStoreId so it does not
                    // clash with the price row's own id columns.
                    var cmd = new SqlCommand("SELECT c.*, t.mt_MultiStoreId AS ProductMultiStoreId, tc.* FROM fnx_CenaTwSynch c " +
                        "JOIN tw_Cena tc ON tc.tc_Id = c.mt_SubiektId " +
                        "JOIN fnx_TowarSynch t ON t.mt_SubiektId = c.mt_SubiektProductId " +
                        "WHERE c.mt_StateId IN (1, 2) AND (c.mt_LastSynchDate IS NULL OR c.mt_LastSynchDate <= c.mt_LastChangeDate) " +
                        "AND t.mt_MultiStoreId IS NOT NULL", conn);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // One DTO per selected level, so one tw_Cena row with prices on three
                            // sent levels gives three DTOs.
                            foreach (var level in levels)
                            {
                                // A level where either the net or the gross price is null is
                                // skipped for this product only.
                                if (reader["tc_CenaNetto" + level.Key] is DBNull || reader["tc_CenaBrutto" + level.Key] is DBNull) continue;
                                // A DBNull id for this level becomes a null ZenrilioId.
                                object zenrilioId = reader["mt_MultiStoreId" + level.Key];
                                // SubiektId packs row and level: tc_Id 345 on level 3 gives 34503,
                                // read back as 34503 / 100 = 345 and 34503 % 100 = 3. Levels stop
                                // at 10, so they stay under 100, and tc_Id must stay at or below
                                // 21474836 for the product to fit in int.
                                prices.Add(new ProductPriceDtoAPI
                                {
                                    SubiektId = Convert.ToInt32(reader["mt_SubiektId"]) * 100 + level.Key,
                                    ZenrilioId = zenrilioId is DBNull ? (int?)null : Convert.ToInt32(zenrilioId),
                                    ZenrilioProductId = Convert.ToInt32(reader["ProductMultiStoreId"]),
                                    ZenrilioPriceLevelId = level.Value,
                                    ZenrilioCurrencyId = Convert.ToInt32(currencyId),
                                    NetPrice = Convert.ToDecimal(reader["tc_CenaNetto" + level.Key]),
                                    GrossPrice = Convert.ToDecimal(reader["tc_CenaBrutto" + level.Key])
                                });
                            }
                        }
                    }
                }

                if (prices.Count() > 0)
                {
                    Log.Info("      Liczba cen produktów do dodania/aktualizacji: " + prices.Count());
                }
            }
            catch (Exception exc)
            {
                Log.LogException(exc, true);
                // A failure returns null, unlike the empty list returned when there is nothing to
                // send.
                return null;
            }
            return prices;
        }

        /// <summary>
        /// Strona zdjęć do dodania lub aktualizacji: zdjęcia towarów będących w sklepie, zmienione od ostatniej
        /// synchronizacji, najwyżej amountOfPictures na towar (0 - bez ograniczenia; główne zdjęcie liczy się
        /// pierwsze). O liczbie towarów w sklepie (amountOfProducts) decyduje już wysyłka towarów.
        /// </summary>
        public IList<ProductPictureDtoAPI> GetPicturesToAddUpdate(DateTime syncTime, int page, int packageSize, int amountOfProducts, int amountOfPictures)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            List<ProductPictureDtoAPI> pictures = new List<ProductPictureDtoAPI>();
            try
            {
                using (var conn = new SqlConnection(_serviceArgs.GetConnectionString()))
                {
                    conn.Open();
                    // ROW_NUMBER counts over all of a product's pictures before the sync filter,
                    // main picture first and then by zd_Id. So with amountOfPictures 2, a changed
                    // third picture is never sent even if it is the only change. OFFSET and FETCH
                    // need SQL Server 2012 or later.
                    var cmd = new SqlCommand("SELECT s.mt_SubiektId, s.mt_MultiStoreId, t.mt_MultiStoreId AS ProductMultiStoreId, z.zd_Zdjecie, z.zd_Glowne " +
                        "FROM fnx_ZdjecieTwSynch s " +
                        "JOIN (SELECT zd_Id, zd_Zdjecie, zd_Glowne, ROW_NUMBER() OVER (PARTITION BY zd_IdTowar ORDER BY zd_Glowne DESC, zd_Id) AS Nr FROM tw_ZdjecieTw) z ON z.zd_Id = s.mt_SubiektId " +
                        "JOIN fnx_TowarSynch t ON t.mt_SubiektId = s.mt_SubiektProductId " +
                        "WHERE s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate) " +
                        "AND t.mt_MultiStoreId IS NOT NULL AND (@amountOfPictures <= 0 OR z.Nr <= @amountOfPictures) " +
                        "ORDER BY s.mt_SubiektId OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY", conn);
                    cmd.Parameters.AddWithValue("@amountOfPictures", amountOfPictures);
                    // Pages start at 1: page 3 with packageSize 50 skips 100 rows. Page 0 gives a
                    // negative offset and packageSize 0 gives FETCH NEXT 0; SQL Server rejects
                    // both, and the method then returns null.
                    cmd.Parameters.AddWithValue("@skip", (page - 1) * packageSize);
                    cmd.Parameters.AddWithValue("@take", packageSize);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int subiektId = Convert.ToInt32(reader["mt_SubiektId"]);
                            // The as cast gives null for a DBNull picture, and PictureExtension
                            // then yields ".jpg".
                            byte[] picture = reader["zd_Zdjecie"] as byte[];
                            // The file name is the Subiekt id plus the extension, e.g. 812 and
                            // ".png" give "812.png"; a null or non-bool zd_Glowne gives IsMain
                            // false.
                            pictures.Add(new ProductPictureDtoAPI
                            {
                                SubiektId = subiektId,
                                ZenrilioId = reader["mt_MultiStoreId"] is DBNull ? (int?)null : Convert.ToInt32(reader["mt_MultiStoreId"]),
                                ZenrilioProductId = Convert.ToInt32(reader["ProductMultiStoreId"]),
                                Picture = picture,
                                FileName = subiektId + PictureExtension(picture),
                                IsMain = reader["zd_Glowne"] is bool && (bool)reader["zd_Glowne"]
                            });
                        }
                    }
                }

                if (pictures.Count() > 0)
                {
                    Log.Info("      Liczba zdjęć do dodania/aktualizacji: " + pictures.Count());
                }
            }
            catch (Exception exc)
            {
                Log.LogException(exc, true);
                // As with prices, a failure gives null rather than a partial page.
                return null;
            }
            return pictures;
        }

        // Rozszerzenie pliku według nagłówka obrazu (typ zawartości przy wysyłce bierze się z nazwy pliku).
        private static string PictureExtension(byte[] picture)
        {
            // Only the first two bytes are compared, though four are required; null, shorter data
            // or any other start gives ".jpg".
            if (picture != null && picture.Length >= 4)
            {
                if (picture[0] == 0x89 && picture[1] == 0x50) return ".png";
                if (picture[0] == 0x47 && picture[1] == 0x49) return ".gif";
                if (picture[0] == 0x42 && picture[1] == 0x4D) return ".bmp";
            }
            return ".jpg";
        }
    }
}
