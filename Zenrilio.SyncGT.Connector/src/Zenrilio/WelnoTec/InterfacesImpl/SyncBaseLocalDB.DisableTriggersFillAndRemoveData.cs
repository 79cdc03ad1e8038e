/*
 * Resets change tracking in the local database that the connector syncs. DisableTriggers drops the
 * change-tracking triggers and sets mt_TriggersEnabled to 0. RemoveData empties the fnx_ sync
 * queue tables, and the settings table fnx__Zenrilio only on request. FillData then queues every
 * current source row by inserting its id with mt_StateId 1. All three send their SQL through the
 * caller's SqlCommand, so they share its connection and transaction, and each one first calls
 * SecurityVerifier.VerifyAccess with _initializationPassed. FillData's inserts don't check for
 * existing rows, so RemoveData is meant to run before it.
 */
using System.Data.SqlClient;
using System.Linq;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncGT.Connector;
using Zenrilio.SyncGT.Connector.Security;
using log4net;
using Zenrilio.ConnectorAPI.DTO;
using System.Security.Cryptography;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9
    {

        #region Disabling triggers
        /// <summary>
        /// Drops the change-tracking triggers one by one, then records in fnx__Zenrilio that triggers
        /// are off. Each command runs through the caller's command, so it follows whatever
        /// connection and transaction that command carries.
        /// </summary>
        protected void DisableTriggers(SqlCommand command)
        {
            // This check comes before any statement is sent, so nothing is dropped or changed if
            // it fails.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Each name is dropped on its own, so the order here has no effect on the result. The
            // two commented-out entries are not part of the array and are never dropped. Some
            // tables have only some of the three Insert, Update and Delete triggers listed.
            string[] triggers = {
                                    // --FirmaSynch - not need - single row
                                    // --FormaPlatnoscSynch - not need - not update forma platnosci (only need above, because we made update, marking modification date)

                                    "ZenrilioKontrahentSynchInsert",
                                    "ZenrilioKontrahentSynchUpdate",
                                    "ZenrilioKontrahentSynchDelete",

                                    "ZenrilioSlWalutaSynchInsert",
                                    "ZenrilioSlWalutaSynchUpdate",
                                    "ZenrilioSlWalutaSynchDelete",

                                    "ZenrilioSlCechaTwSynchInsert",
                                    "ZenrilioSlCechaTwSynchUpdate",
                                    "ZenrilioSlCechaTwSynchDelete",

                                    "ZenrilioGrupaTwSynchInsert",
                                    "ZenrilioGrupaTwSynchUpdate",
                                    "ZenrilioGrupaTwSynchDelete",

                                    "ZenrilioMagazynSynchInsert",
                                    "ZenrilioMagazynSynchUpdate",
                                    "ZenrilioMagazynSynchDelete",

                                    "ZenrilioStawkaVatSynchInsert",
                                    "ZenrilioStawkaVatSynchUpdate",
                                    "ZenrilioStawkaVatSynchDelete",

                                    "ZenrilioZdjecieTwSynchInsert",
                                    "ZenrilioZdjecieTwSynchUpdate",
                                    "ZenrilioZdjecieTwSynchDelete",

                                    "ZenrilioTowarSynchInsert",
                                    "ZenrilioTowarSynchUpdate",
                                    "ZenrilioTowarSynchDelete",

                                    "ZenrilioTwCechaTwSynchInsert",
                                    "ZenrilioTwCechaTwSynchUpdate",
                                    "ZenrilioTwCechaTwSynchDelete",

                                    "ZenrilioTwCenaSynchInsert",
                                    "ZenrilioTwCenaSynchUpdate",
                                    "ZenrilioTwCenaSynchDelete",

                                    "ZenrilioTwParametrSynchUpdate",

                                    "ZenrilioStanSynchInsert",
                                    "ZenrilioStanSynchUpdate",

                                    "ZenrilioDocSynchUpdate",
                                    "ZenrilioDocSynchDelete",

                                    "ZenrilioDocSynchUpdateZaliUpdate",
                                    "ZenrilioDocSynchUpdateZaliDelete",

                                    "ZenrilioPlatnoscSynchInsert",
                                    "ZenrilioPlatnoscSynchUpdate",
                                    "ZenrilioPlatnoscSynchDelete",

                                    "ZenrilioKategoriaSynchInsert",
                                    "ZenrilioKategoriaSynchUpdate",
                                    "ZenrilioKategoriaSynchDelete",

                                    "ZenrilioModelTwSynchInsert",
                                    "ZenrilioModelTwSynchUpdate",
                                    "ZenrilioModelTwSynchDelete",

                                    "ZenrilioWlasciwoscTwSynchInsert",
                                    "ZenrilioWlasciwoscTwSynchUpdate",
                                    "ZenrilioWlasciwoscTwSynchDelete",

                                    "ZenrilioWlasciwoscCechaTwSynchInsert",
                                    "ZenrilioWlasciwoscCechaTwSynchUpdate",
                                    "ZenrilioWlasciwoscCechaTwSynchDelete",

                                    "ZenrilioPowiazanieModelTowarSynchDelete",

                                    "ZenrilioPromocjaSynchInsert",
                                    "ZenrilioPromocjaSynchUpdate",
                                    "ZenrilioPromocjaSynchDelete",

                                    "ZenrilioPromocjaTowarSynchInsert",
                                    "ZenrilioPromocjaTowarSynchUpdate",
                                    "ZenrilioPromocjaTowarSynchDelete",

                                    "ZenrilioRabatSynchInsert",
                                    "ZenrilioRabatSynchUpdate",
                                    "ZenrilioRabatSynchDelete",

                                    "ZenrilioAdrEwidSynchUpdate"
                                };

            foreach (var triggerName in triggers)
            {
                // OBJECT_ID with type 'TR' is non-null only when a trigger with that name exists.
                // A trigger that is already gone is skipped without error, and calling
                // DisableTriggers twice is harmless. The names come only from the fixed array
                // above.
                command.CommandText = string.Format("IF OBJECT_ID('[dbo].[{0}]', 'TR') IS NOT NULL DROP TRIGGER [dbo].[{0}]", triggerName);
                command.ExecuteNonQuery();
            }                        

            // Set flag disabling triggers
            command.CommandText = "UPDATE fnx__Zenrilio SET mt_TriggersEnabled = 0";
            // This has no WHERE clause, so it sets the flag on every row of fnx__Zenrilio. If the
            // table is empty, no row is changed and no error is raised.
            command.ExecuteNonQuery();
        }
        #endregion

        /// <summary>
        /// Queues every existing source row for sync by copying its id into the matching fnx_ table
        /// with mt_StateId 1. Most tables take one id per row, and some also take a parent id or a
        /// key pair. Only the fnx__Zenrilio insert checks for existing data, so running this twice
        /// without RemoveData queues the same rows again.
        /// </summary>
        protected void FillData(SqlCommand command)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            Log.Info("Fillout - wypełnianie nowych danych");

            // This reads through a separate Simple.Data connection opened from the service
            // connection string, not through command.
            var db = Simple.Data.Database.OpenConnection(_serviceArgs.GetConnectionString());
            // fnx__Zenrilio is expected to hold one settings row. A blank one is created only when
            // the table is empty, so an existing API key and sync state survive a refill made
            // without clearing it.
            if (db.fnx__Zenrilio.All().FirstOrDefault() == null)
            {
                command.CommandText = "INSERT INTO fnx__Zenrilio (mt_SyncState, mt_ApiKey) VALUES (0, '')";
                command.ExecuteNonQuery();
            }

            // The company table gets one fixed row with ids 1 and 1, not rows selected from a
            // source table.
            command.CommandText = "INSERT INTO [fnx_FirmaSynch](mt_SubiektId, mt_StateId) VALUES (1, 1)";
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO [fnx_GrupaTwSynch](mt_SubiektId, mt_StateId) SELECT grt_Id, 1 FROM sl_GrupaTw";
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO [fnx_MagazynSynch](mt_SubiektId, mt_StateId) SELECT mag_Id, 1 FROM sl_Magazyn";
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO [fnx_KontrahentSynch](mt_SubiektId, mt_StateId) SELECT kh_Id, 1 FROM kh__Kontrahent";
            command.ExecuteNonQuery();

            // Only customers flagged as online-shop clients go here. Each of them was already
            // queued in fnx_KontrahentSynch by the previous statement, so they appear in both
            // queues.
            command.CommandText = "INSERT INTO [dbo].[fnx_KontrahentSklepuSynch](mt_SubiektId, mt_StateId) SELECT kh_Id, 1 FROM kh__Kontrahent WHERE kh_KlientSklepuInternetowego = 1";
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO [fnx_SlCechaTwSynch](mt_SubiektId, mt_StateId) SELECT ctw_Id, 1 FROM sl_CechaTw";
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO [fnx_StawkaVatSynch](mt_SubiektId, mt_StateId) SELECT vat_Id, 1 FROM sl_StawkaVAT";
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO [fnx_TowarSynch](mt_SubiektId, mt_StateId) SELECT tw_Id, 1 FROM tw__Towar";
            command.ExecuteNonQuery();

            // Photo rows, like the feature and price rows below, also store the owning product id
            // next to their own id.
            command.CommandText = "INSERT INTO [fnx_ZdjecieTwSynch](mt_SubiektId, mt_SubiektProductId, mt_StateId) SELECT zd_Id, zd_IdTowar, 1 FROM tw_ZdjecieTw";
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO [fnx_CechaTwSynch](mt_SubiektId, mt_SubiektProductId, mt_StateId) SELECT cht_Id, cht_IdTowar, 1 FROM tw_CechaTw";
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO [fnx_SlWalutaSynch](mt_SubiektId, mt_StateId) SELECT wl_Id, 1 FROM sl_Waluta";
            command.ExecuteNonQuery();

            // Stock has no single id here, so each queue row is keyed by its product and warehouse
            // pair.
            command.CommandText = "INSERT INTO [fnx_StanSynch](mt_SubiektProductId, mt_SubiektWarehouseId, mt_StateId) SELECT st_TowId, st_MagId, 1 FROM tw_Stan";
            command.ExecuteNonQuery();

            // tw_Parametr feeds two queues. The same twp_Id values go into fnx_ParametrSynch here
            // and into fnx_PoleWlasneSynch below.
            command.CommandText = "INSERT INTO [fnx_ParametrSynch](mt_SubiektId, mt_StateId) SELECT twp_Id, 1 FROM tw_Parametr";
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO [fnx_CenaTwSynch](mt_SubiektId, mt_SubiektProductId, mt_StateId) SELECT tc_Id, tc_IdTowar, 1 FROM tw_Cena";
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO [fnx_PoleWlasneSynch](mt_SubiektId, mt_StateId) SELECT twp_Id, 1 FROM tw_Parametr";
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO [fnx_KategoriaSynch](mt_SubiektId, mt_StateId) SELECT kat_Id, 1 FROM sl_Kategoria";
            command.ExecuteNonQuery();

            // Only payment forms with fp_CentId or fp_InstKredytId set are queued, and the rest of
            // sl_FormaPlatnosci is ignored.
            command.CommandText = "INSERT INTO [fnx_PlatnoscSynch](mt_SubiektId, mt_StateId) SELECT fp_Id, 1 FROM sl_FormaPlatnosci WHERE fp_CentId IS NOT NULL OR fp_InstKredytId IS NOT NULL";
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO [fnx_SlModelTwSynch](mt_SubiektId, mt_StateId) SELECT mdt_Id, 1 FROM sl_ModelTw";
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO [fnx_SlWlasciwoscTwSynch](mt_SubiektId, mt_StateId) SELECT wct_Id, 1 FROM sl_WlasciwCechTw";
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO [fnx_SlWlasciwoscCechaTwSynch](mt_SubiektId, mt_StateId) SELECT wch_Id, 1 FROM sl_WlasciwoscCecha";
            command.ExecuteNonQuery();

            // Only promotions with pc_MultiStore = 1 and pc_Nieaktywna = 0 are queued. The
            // price-level statement below uses the same filter, so both queues cover the same
            // promotions.
            command.CommandText = @"INSERT INTO [dbo].[fnx_PromocjaSynch](mt_SubiektId, mt_StateId) 
SELECT	pc_Id, 1 
FROM	dok_Promocja 
WHERE	pc_MultiStore = 1 AND pc_Nieaktywna = 0";
            command.ExecuteNonQuery();

            // Each qualifying promotion gets one row pairing its id with its pc_CenyPoziom value.
            command.CommandText = @"INSERT INTO [dbo].[fnx_PromocjaPoziomCenSynch](mt_SubiektPromocjaId, mt_SubiektPoziomCenId, mt_StateId) 
SELECT	pc_Id, pc_CenyPoziom, 1 
FROM	dok_Promocja 
WHERE	pc_MultiStore = 1 AND pc_Nieaktywna = 0";
            command.ExecuteNonQuery();            



            // This is the first of three inserts that together cover how a promotion picks its
            // products. Each one keeps only products with tw_SklepInternet = 1 and tw_Zablokowany
            // = 0. This one handles pc_WyborTw = 0 with a group set. For example, promotion 5 with
            // pc_TwGrId 3 gets one row per such product whose tw_IdGrupa is 3.
            command.CommandText = @"INSERT INTO [dbo].[fnx_PromocjaTowarSynch](mt_SubiektPromocjaId, mt_SubiektTowarId, mt_StateId) 
SELECT	pc_Id, tw_Id, 1 
FROM	dok_Promocja INNER JOIN tw__Towar ON pc_WyborTw = 0 AND tw_IdGrupa = pc_TwGrId 
WHERE	pc_Nieaktywna = 0 AND pc_MultiStore = 1 AND tw_SklepInternet = 1 AND tw_Zablokowany = 0";
            command.ExecuteNonQuery();

            // This handles pc_WyborTw = 0 with no group. The join above matches nothing for these
            // promotions, because tw_IdGrupa = NULL is never true. The cross join instead pairs
            // each such promotion with every qualifying product, so two promotions and 100
            // products give 200 rows.
            command.CommandText = @"INSERT INTO [dbo].[fnx_PromocjaTowarSynch](mt_SubiektPromocjaId, mt_SubiektTowarId, mt_StateId) 
SELECT	pc_Id, tw_Id, 1 
FROM	dok_Promocja CROSS JOIN tw__Towar 
WHERE	pc_Nieaktywna = 0 AND pc_MultiStore = 1 AND pc_WyborTw = 0 AND pc_TwGrId IS NULL AND tw_SklepInternet = 1 AND tw_Zablokowany = 0";
            command.ExecuteNonQuery();

            // This handles pc_WyborTw = 1, where the products are listed explicitly in
            // dok_PromocjaTowar. Listed products that are blocked or not in the shop are still
            // left out.
            command.CommandText = @"INSERT INTO [dbo].[fnx_PromocjaTowarSynch](mt_SubiektPromocjaId, mt_SubiektTowarId, mt_StateId) 
SELECT	pc_Id, tw_Id, 1 
FROM	dok_Promocja 
        INNER JOIN dok_PromocjaTowar ON pc_WyborTw = 1 AND pct_IdPromocja = pc_Id 
        INNER JOIN tw__Towar ON tw_Id = pct_IdTowaru 
WHERE	pc_Nieaktywna = 0 AND pc_MultiStore = 1 AND tw_SklepInternet = 1 AND tw_Zablokowany = 0";
            command.ExecuteNonQuery();
            
            
            command.CommandText = "INSERT INTO [dbo].[fnx_SlRabatSynch](mt_SubiektId, mt_StateId) SELECT rt_id, 1 FROM sl_Rabat";
            command.ExecuteNonQuery();

            // Only unblocked shop products with at least one code are queued. AND binds tighter
            // than OR, so each IS NOT NULL / NOT LIKE pair is tested as one condition. A NULL
            // tw_PodstKodKresk makes its NOT LIKE test unknown, so that test alone does not
            // qualify the row. The multistore id and last sync date start as NULL, and the change
            // date starts at the current server time.
            command.CommandText = @"INSERT INTO [dbo].[fnx_TowarKodySynch](mt_SubiektId, mt_MultiStoreId, mt_LastSynchDate, mt_LastChangeDate, mt_StateId) 
    SELECT	tw_Id, NULL, NULL, GetDate(), 1 
    FROM	tw__Towar 
    WHERE	tw_Zablokowany = 0 AND tw_SklepInternet = 1 AND ( 
                tw_IdProducenta IS NOT NULL  
                OR tw_PodstKodKresk NOT LIKE ''   
                OR tw_isbn IS NOT NULL AND tw_isbn NOT LIKE '' 
                OR tw_bloz_7 IS NOT NULL AND tw_bloz_7 NOT LIKE '' 
                OR tw_bloz_12 IS NOT NULL AND tw_bloz_12 NOT LIKE '' 
                OR tw_KodUProducenta IS NOT NULL AND tw_KodUProducenta NOT LIKE '')";
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Empties every sync queue table before FillData refills it. fnx__Zenrilio, which holds the
        /// settings row, is deleted only when clearFnxZenrilio is true.
        /// </summary>
        protected void RemoveData(SqlCommand command, bool clearFnxZenrilio = false)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            Log.Info("Fillout - usuwanie ewentualnych poprzednich danych");

            // If this deletes the settings row and FillData runs afterwards, FillData finds the
            // table empty and inserts a blank row. That resets mt_SyncState and mt_ApiKey.
            if (clearFnxZenrilio)
            {
                command.CommandText = "DELETE FROM [fnx__Zenrilio]";
                command.ExecuteNonQuery();
            }

            // fnx_DocSynch and fnx_KlientSynch are emptied here, but FillData never refills them.
            // After a full reset, those two queues stay empty until something else writes to them.
            string[] tabels = {
                                "fnx_CechaTwSynch",
                                "fnx_CenaTwSynch",
                                "fnx_DocSynch",
                                "fnx_FirmaSynch",
                                "fnx_GrupaTwSynch",
                                "fnx_KategoriaSynch",
                                "fnx_KlientSynch",
                                "fnx_KontrahentSynch",
                                "fnx_KontrahentSklepuSynch",
                                "fnx_MagazynSynch",
                                "fnx_ParametrSynch",
                                "fnx_PlatnoscSynch",
                                "fnx_PoleWlasneSynch",
                                "fnx_SlCechaTwSynch",
                                "fnx_SlWalutaSynch",
                                "fnx_StanSynch",
                                "fnx_StawkaVatSynch",
                                "fnx_TowarSynch",
                                "fnx_ZdjecieTwSynch",
                                "fnx_SlModelTwSynch",
                                "fnx_SlWlasciwoscTwSynch",
                                "fnx_SlWlasciwoscCechaTwSynch",
                                "fnx_PromocjaSynch",
                                "fnx_PromocjaPoziomCenSynch",
                                "fnx_PromocjaTowarSynch",
                                "fnx_SlRabatSynch",
                                "fnx_TowarKodySynch"
                              };

            foreach (var tabel in tabels)
            {
                // Unlike the trigger drops, this has no existence check. If any listed table is
                // missing, ExecuteNonQuery throws, and the tables after it in the list are not
                // cleared.
                command.CommandText = string.Format("DELETE FROM [dbo].[{0}]", tabel);
                command.ExecuteNonQuery();
            }
        }

    }
}
