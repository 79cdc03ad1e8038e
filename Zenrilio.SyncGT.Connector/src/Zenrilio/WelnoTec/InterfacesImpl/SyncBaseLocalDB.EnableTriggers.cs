using System;
using System.Data.SqlClient;
using ZenleZa;
using Zenrilio.ConnectorAPI.Interfaces;
using Simple.Data;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, 
        ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        #region Protected

        protected void EnableTriggers(SqlCommand command)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

#if !demo
            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioSlWalutaSynchDelete] ON [dbo].sl_Waluta "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_SlWalutaSynch] SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT wl_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioSlWalutaSynchInsert] ON [dbo].[sl_Waluta] "
                                + "AFTER INSERT "
                                + "AS "
                                + "BEGIN "
                                + "SET NOCOUNT ON; "
                                + "INSERT INTO [fnx_SlWalutaSynch] SELECT wl_Id, NULL, NULL, GETDATE(), 1 FROM INSERTED "
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioSlWalutaSynchUpdate] ON [dbo].[sl_Waluta] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_SlWalutaSynch] SET mt_StateId = 2, mt_LastChangeDate = GETDATE() WHERE mt_SubiektId IN (SELECT wl_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioSlCechaTwSynchDelete] ON [dbo].[sl_CechaTw] "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_SlCechaTwSynch] SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT ctw_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioSlCechaTwSynchInsert] ON [dbo].[sl_CechaTw] "
                                + "AFTER INSERT "
                                + "AS "
                                + "BEGIN "
                                + "SET NOCOUNT ON; "
                                + "INSERT INTO [fnx_SlCechaTwSynch] SELECT ctw_Id, NULL, NULL, GETDATE(), 1 FROM INSERTed "
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioSlCechaTwSynchUpdate]ON dbo.[sl_CechaTw] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_SlCechaTwSynch] SET mt_StateId = 2, mt_LastChangeDate = GETDATE() WHERE mt_SubiektId IN (SELECT ctw_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioGrupaTwSynchDelete] ON [dbo].[sl_GrupaTw] "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_GrupaTwSynch] SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT grt_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioGrupaTwSynchInsert] ON [dbo].[sl_GrupaTw] "
                                + "AFTER INSERT "
                                + "AS "
                                + "BEGIN "
                                + "SET NOCOUNT ON; "
                                + "INSERT INTO [fnx_GrupaTwSynch] SELECT grt_Id, NULL, NULL, GETDATE(), 1 FROM INSERTED "
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioGrupaTwSynchUpdate] ON [dbo].[sl_GrupaTw] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_GrupaTwSynch] SET mt_StateId = 2, mt_LastChangeDate = GETDATE() WHERE mt_SubiektId IN (SELECT grt_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioMagazynSynchDelete] ON [dbo].[sl_Magazyn] "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE fnx_MagazynSynch SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT mag_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioMagazynSynchInsert] ON [dbo].[sl_Magazyn] "
                                + "AFTER INSERT "
                                + "AS "
                                + "BEGIN "
                                + "SET NOCOUNT ON; "
                                + "INSERT INTO fnx_MagazynSynch SELECT mag_Id, NULL, NULL, GETDATE(), CASE WHEN COALESCE(LEN(mag_POSIdent), 0) > 0 THEN 3 ELSE 1 END, 1 FROM INSERTed "
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioMagazynSynchUpdate] ON [dbo].[sl_Magazyn] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE fnx_MagazynSynch SET mt_StateId = CASE WHEN COALESCE(LEN(mag_POSIdent), 0) > 0 THEN 3 ELSE 2 END, mt_LastChangeDate = GETDATE() FROM fnx_MagazynSynch INNER JOIN INSERTed ON mt_SubiektId = mag_Id "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioStawkaVatSynchDelete] ON [dbo].[sl_StawkaVAT] "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_StawkaVatSynch] SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT [vat_Id] FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioStawkaVatSynchInsert] ON [dbo].[sl_StawkaVAT] "
                                + "AFTER INSERT "
                                + "AS "
                                + "BEGIN "
                                + "SET NOCOUNT ON; "
                                + "INSERT INTO [fnx_StawkaVatSynch] SELECT [vat_Id], NULL, NULL, GETDATE(), 1 FROM INSERTed "
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioStawkaVatSynchUpdate] ON [dbo].[sl_StawkaVAT] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_StawkaVatSynch] SET mt_StateId = 2, mt_LastChangeDate = GETDATE() WHERE mt_SubiektId IN (SELECT [vat_Id] FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioZdjecieTwSynchDelete] ON [dbo].[tw_ZdjecieTw] "
                                  +"AFTER delete "
                                  +"AS "
                                  +"BEGIN "
                                  +"SET NOCOUNT ON; "
                                  +"UPDATE fnx_ZdjecieTwSynch SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT zd_Id FROM deleted) "
                                  +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioZdjecieTwSynchInsert] ON [dbo].[tw_ZdjecieTw] "
                                + "AFTER INSERT "
                                + "AS "
                                + "BEGIN "
                                + "SET NOCOUNT ON; "
                                + "INSERT INTO fnx_ZdjecieTwSynch SELECT zd_Id, zd_IdTowar, NULL, NULL, GETDATE(), 1 FROM INSERTed "
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioZdjecieTwSynchUpdate] ON [dbo].[tw_ZdjecieTw] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE fnx_ZdjecieTwSynch SET mt_StateId = 2, mt_LastChangeDate = GETDATE() WHERE mt_SubiektId IN (SELECT zd_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioTwCechaTwSynchDelete] ON [dbo].[tw_CechaTw] "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_CechaTwSynch] SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT cht_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioTwCechaTwSynchInsert] ON [dbo].[tw_CechaTw] "
                                + "AFTER INSERT "
                                + "AS "
                                + "BEGIN "
                                + "SET NOCOUNT ON; "
                                + "INSERT INTO [fnx_CechaTwSynch] SELECT cht_Id, cht_IdTowar, NULL, NULL, GETDATE(), 1 FROM INSERTed "
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioTwCechaTwSynchUpdate] ON [dbo].[tw_CechaTw] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_CechaTwSynch] SET mt_StateId = 2, mt_LastChangeDate = GETDATE() WHERE mt_SubiektId IN (SELECT cht_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioTwCenaSynchDelete] ON [dbo].[tw_Cena] "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE fnx_CenaTwSynch SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT tc_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioTwCenaSynchInsert] ON [dbo].[tw_Cena] "
                                + "AFTER INSERT "
                                + "AS "
                                + "BEGIN "
                                + "SET NOCOUNT ON; "
                                + "INSERT INTO [fnx_CenaTwSynch] SELECT tc_Id, tc_IdTowar, NULL, GETDATE(), 1, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL FROM INSERTed "
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioTwCenaSynchUpdate] ON [dbo].[tw_Cena] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE fnx_CenaTwSynch SET mt_StateId = 2, mt_LastChangeDate = GETDATE() WHERE mt_SubiektId IN (SELECT tc_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioTwParametrSynchUpdate] ON [dbo].[tw_Parametr] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_ParametrSynch] SET mt_StateId = 2, mt_LastChangeDate = GETDATE() WHERE mt_SubiektId IN (SELECT twp_Id FROM deleted) "
                                 +"UPDATE [fnx_PoleWlasneSynch] SET mt_StateId = 2, mt_LastChangeDate = GETDATE() WHERE mt_SubiektId IN (SELECT twp_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioStanSynchInsert] ON [dbo].[tw_Stan] "
                                + "AFTER INSERT "
                                + "AS "
                                + "BEGIN "
                                + "SET NOCOUNT ON; "
                                + "INSERT INTO [fnx_StanSynch] (mt_SubiektProductId, mt_SubiektWarehouseId, mt_MultiStoreId, mt_LastSynchDate, mt_LastChangeDate, mt_StateId) "
                                + "SELECT InsRows.[st_TowId], InsRows.[st_MagId], NULL, NULL, GETDATE(), 1 "
                                + "FROM(SELECT distinct [st_TowId], [st_MagId] FROM INSERTed) AS InsRows "
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioStanSynchUpdate] ON [dbo].[tw_Stan] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_StanSynch] "
                                 +"SET mt_StateId = 2, mt_LastChangeDate = GETDATE() "
                                 +"FROM [fnx_StanSynch] "
                                 +"INNER JOIN deleted "
                                 +"ON ([mt_SubiektProductId] = [st_TowId]) AND ([mt_SubiektWarehouseId] = [st_MagId]); "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioDocSynchUpdate] ON [dbo].[dok__Dokument] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE fnx_DocSynch "
                                 +"SET mt_StateId = 2 ,mt_LastChangeDate = GETDATE(), mt_FirstDocRealisationDocumentId = (SELECT TOP 1 dok_Id FROM dok__Dokument WHERE dok_DoDokId = mt_FirstDocId) "
                                 +"WHERE mt_FirstDocId IN (SELECT dok_Id FROM inserted) "
                                 /* Aktualizacja dla części płatności */
                                 +"UPDATE fnx_DocSynch "
                                 +"SET mt_IsPaid = 1 "
                                 +"WHERE mt_FirstDocId IN ( "
                                 +"SELECT ins.dok_Id "
                                 +"FROM inserted ins "
                                 +"LEFT JOIN vwFinanseDokumentKasowy zal ON ins.dok_Id = zal.dks_IdDokumentAuto "
                                 +"WHERE COALESCE(dok_TorrorexId, 0) > 0 "
                                 +"AND ( COALESCE(dks_Wartosc, 0) >= ins.dok_WartBrutto OR dbo.fnSub_ZamWartReal(ins.dok_Id, ins.dok_DoDokId) >= ins.dok_WartBrutto ) "
                                 +") "
                                 +"UPDATE fnx_DocSynch "
                                 +"SET mt_IsPaid = 0 "
                                 +"WHERE mt_FirstDocId IN ( "
                                 +"SELECT ins.dok_Id "
                                 +"FROM inserted ins "
                                 +"LEFT JOIN vwFinanseDokumentKasowy zal ON ins.dok_Id = zal.dks_IdDokumentAuto "
                                 +"WHERE COALESCE(dok_TorrorexId, 0) > 0 "
                                 +"AND ( COALESCE(dks_Wartosc, 0) < ins.dok_WartBrutto AND dbo.fnSub_ZamWartReal(ins.dok_Id, ins.dok_DoDokId) < ins.dok_WartBrutto ) "
                                 +") "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioDocSynchDelete] ON [dbo].[dok__Dokument] "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE fnx_DocSynch SET mt_StateId = 2, mt_LastChangeDate = GETDATE(), mt_FirstStateId = 3 WHERE mt_FirstDocId IN (SELECT dok_Id FROM deleted) "
                                 +"UPDATE fnx_DocSynch SET mt_StateId = 2, mt_LastChangeDate = GETDATE(), mt_FirstDocRealisationDocumentId = NULL WHERE mt_FirstDocRealisationDocumentId IN (SELECT dok_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioDocSynchUpdateZaliUpdate] ON [dbo].[nz__Finanse] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE dok__Dokument "
                                 +"SET dok_Id = dok_Id "
                                 +"WHERE dok_Id IN (SELECT dok_Id FROM inserted ins INNER JOIN dok__Dokument dok ON dok.dok_Id = ins.nzf_IdDokumentAuto AND COALESCE(dok.dok_TorrorexId, 0) > 0) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioDocSynchUpdateZaliDelete] ON [dbo].[nz__Finanse] "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE dok__Dokument "
                                 +"SET dok_Id = dok_Id "
                                 +"WHERE dok_Id IN (SELECT dok_Id FROM deleted del INNER JOIN dok__Dokument dok ON dok.dok_Id = del.nzf_IdDokumentAuto AND COALESCE(dok.dok_TorrorexId, 0) > 0) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioPlatnoscSynchDelete] ON [dbo].[sl_FormaPlatnosci] "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE fnx_PlatnoscSynch SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT fp_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();
            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioPlatnoscSynchInsert] ON [dbo].[sl_FormaPlatnosci] "
                                + "AFTER INSERT "
                                + "AS "
                                + "BEGIN "
                                + "SET NOCOUNT ON; "
                                + "INSERT INTO [fnx_PlatnoscSynch] SELECT fp_Id, NULL, NULL, GETDATE(), 1 FROM INSERTED "
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioPlatnoscSynchUpdate] ON [dbo].[sl_FormaPlatnosci] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE fnx_PlatnoscSynch SET mt_StateId = 2, mt_LastChangeDate = GETDATE() WHERE mt_SubiektId IN (SELECT fp_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioKategoriaSynchDelete] ON [dbo].[sl_Kategoria] "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE fnx_KategoriaSynch SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT kat_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioKategoriaSynchInsert] ON [dbo].[sl_Kategoria] "
                                + "AFTER INSERT "
                                + "AS "
                                + "BEGIN "
                                + "SET NOCOUNT ON; "
                                + "INSERT INTO fnx_KategoriaSynch SELECT kat_Id, NULL, NULL, GETDATE(), 1 FROM INSERTED "
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioKategoriaSynchUpdate] ON [dbo].[sl_Kategoria] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE fnx_KategoriaSynch SET mt_StateId = 2, mt_LastChangeDate = GETDATE() WHERE mt_SubiektId IN (SELECT kat_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioModelTwSynchInsert] ON [dbo].[sl_ModelTw] "
                                + "AFTER INSERT "
                                + "AS "
                                + "BEGIN "
                                + "SET NOCOUNT ON; "
                                + "INSERT INTO [fnx_SlModelTwSynch] SELECT mdt_Id, NULL, NULL, GETDATE(), 1 FROM INSERTED "
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioModelTwSynchUpdate] ON [dbo].[sl_ModelTw] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_SlModelTwSynch] SET mt_StateId = 2, mt_LastChangeDate = GETDATE() WHERE mt_SubiektId IN (SELECT mdt_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioModelTwSynchDelete] ON [dbo].[sl_ModelTw] "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_SlModelTwSynch] SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT mdt_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioWlasciwoscTwSynchInsert] ON [dbo].[sl_WlasciwCechTw] "
                                + "AFTER INSERT "
                                + "AS "
                                + "BEGIN "
                                + "SET NOCOUNT ON; "
                                + "INSERT INTO [fnx_SlWlasciwoscTwSynch] SELECT wct_Id, NULL, NULL, GETDATE(), 1 FROM INSERTED "
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioWlasciwoscTwSynchUpdate] ON [dbo].[sl_WlasciwCechTw] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_SlWlasciwoscTwSynch] SET mt_StateId = 2, mt_LastChangeDate = GETDATE() WHERE mt_SubiektId IN (SELECT wct_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioWlasciwoscTwSynchDelete] ON [dbo].[sl_WlasciwCechTw] "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_SlWlasciwoscTwSynch] SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT wct_Id FROM deleted) "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioWlasciwoscCechaTwSynchInsert] ON [dbo].[sl_WlasciwoscCecha] "
                                + "AFTER INSERT "
                                + "AS "
                                + "BEGIN "
                                + "SET NOCOUNT ON; "
                                + "INSERT INTO [fnx_SlWlasciwoscCechaTwSynch] SELECT wch_Id, NULL, NULL, GETDATE(), 1 FROM INSERTED; "
                                + "UPDATE fnx_CechaTwSynch SET mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT cht_Id FROM inserted INNER JOIN tw_CechaTw ON tw_CechaTw.cht_IdCecha = inserted.wch_IdCecha) "
                                + "UPDATE fnx_CechaTwSynch SET mt_StateId = 2 WHERE mt_SubiektId IN (SELECT cht_Id FROM inserted INNER JOIN tw_CechaTw ON tw_CechaTw.cht_IdCecha = inserted.wch_IdCecha) AND mt_StateId = 1 "
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioWlasciwoscCechaTwSynchUpdate] ON [dbo].[sl_WlasciwoscCecha] "
                                 +"AFTER UPDATE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_SlWlasciwoscCechaTwSynch] SET mt_StateId = 2, mt_LastChangeDate = GETDATE() WHERE mt_SubiektId IN (SELECT wch_Id FROM deleted) "
                                 +"UPDATE fnx_CechaTwSynch SET mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT cht_Id FROM inserted INNER JOIN tw_CechaTw ON tw_CechaTw.cht_IdCecha = inserted.wch_IdCecha) "
                                 +"UPDATE fnx_CechaTwSynch SET mt_StateId = 2 WHERE mt_SubiektId IN (SELECT cht_Id FROM inserted INNER JOIN tw_CechaTw ON tw_CechaTw.cht_IdCecha = inserted.wch_IdCecha) AND mt_StateId = 1 "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioWlasciwoscCechaTwSynchDelete] ON [dbo].[sl_WlasciwoscCecha] "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE [fnx_SlWlasciwoscCechaTwSynch] SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT wch_Id FROM deleted) "
                                 +"UPDATE fnx_CechaTwSynch SET mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT cht_Id FROM deleted INNER JOIN tw_CechaTw ON tw_CechaTw.cht_IdCecha = deleted.wch_IdCecha) "
                                 +"UPDATE fnx_CechaTwSynch SET mt_StateId = 2 WHERE mt_SubiektId IN (SELECT cht_Id FROM deleted INNER JOIN tw_CechaTw ON tw_CechaTw.cht_IdCecha = deleted.wch_IdCecha) AND mt_StateId = 1 "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioPowiazanieModelTowarSynchDelete] ON [dbo].[sl_ModelTowar] "
                                 +"AFTER DELETE "
                                 +"AS "
                                 +"BEGIN "
                                 +"SET NOCOUNT ON; "
                                 +"UPDATE fnx_TowarSynch SET mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT mtw_IdTowar FROM deleted); "
                                 +"UPDATE fnx_TowarSynch SET mt_StateId = 2 WHERE mt_SubiektId IN (SELECT mtw_IdTowar FROM deleted) AND mt_StateId = 1; "
                                 +"END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioKontrahentSynchInsert] ON [dbo].[kh__Kontrahent] AFTER INSERT "
                                + "AS \n"
                                + "    BEGIN \n"
                                + "        SET NOCOUNT ON; \n"
                                + "        INSERT INTO fnx_KontrahentSynch SELECT kh_Id, NULL, NULL, GETDATE(), 1 FROM INSERTED; \n"
                                + "        INSERT INTO fnx_Newsletter SELECT kh_Id, NULL, 1, kh_EMail, 1 FROM INSERTED WHERE kh_ZgodaNewsletterTorrorex = 1; \n"
                                + "        INSERT INTO fnx_KontrahentSklepuSynch SELECT kh_Id, NULL, NULL, GETDATE(), 1 FROM INSERTED WHERE kh_KlientSklepuInternetowego = 1; \n"
                                + "    END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioKontrahentSynchUpdate] ON [dbo].[kh__Kontrahent] AFTER UPDATE "
                                + "AS \n"
                                + "BEGIN \n"
                                + "    SET NOCOUNT ON; \n"
                                + "    UPDATE [dbo].[fnx_KontrahentSynch] \n"
                                + "        SET mt_StateId = 2, mt_LastChangeDate = GETDATE()  \n"
                                + "        WHERE mt_SubiektId IN (SELECT kh_Id FROM INSERTED); \n"
                                + "    INSERT INTO [dbo].[fnx_Newsletter](mt_SubiektId, mt_ZenrilioId, mt_Direction, mt_Email, mt_DoSubscribe) \n"
                                + "       SELECT\tINSERTED.kh_Id, NULL, 1, INSERTED.kh_EMail, INSERTED.kh_ZgodaNewsletterTorrorex \n"
                                + "       FROM\tINSERTED \n"
                                + "\t            INNER JOIN DELETED ON INSERTED.kh_Id = DELETED.kh_Id \n"
                                + "       WHERE\tINSERTED.kh_ZgodaNewsletterTorrorex <> DELETED.kh_ZgodaNewsletterTorrorex \n"
                                + "\t            OR INSERTED.kh_EMail <> DELETED.kh_EMail; \n"
                                + "    INSERT INTO [dbo].[fnx_Newsletter](mt_SubiektId, mt_ZenrilioId, mt_Direction, mt_Email, mt_DoSubscribe) \n"
                                + "        SELECT\tINSERTED.kh_Id, NULL, 1, DELETED.kh_EMail, 0 \n"
                                + "        FROM\tINSERTED \n"
                                + "\t            INNER JOIN DELETED ON INSERTED.kh_Id = DELETED.kh_Id \n"
                                + "        WHERE\tINSERTED.kh_EMail <> DELETED.kh_EMail; \n"
                                + "    UPDATE\t[dbo].[fnx_KontrahentSklepuSynch] \n"
                                + "    SET\t\tmt_StateId = 3, mt_LastChangeDate = GetDate() \n"
                                + "    WHERE\tmt_SubiektId IN (SELECT INSERTED.kh_Id FROM INSERTED WHERE INSERTED.kh_KlientSklepuInternetowego = 0) AND mt_StateId <> 3; \n"
                                + "    UPDATE\t[dbo].[fnx_KontrahentSklepuSynch] \n"
                                + "    SET\t\tmt_StateId = 1, mt_LastChangeDate = GetDate() \n"
                                + "    WHERE\tmt_SubiektId IN (SELECT INSERTED.kh_Id FROM INSERTED WHERE INSERTED.kh_KlientSklepuInternetowego = 1); \n"
                                + "    INSERT INTO\t[dbo].[fnx_KontrahentSklepuSynch](mt_SubiektId, mt_StateId) \n"
                                + "        SELECT\tINSERTED.kh_Id, 1 \n"
                                + "        FROM\tINSERTED \n"
                                + "        WHERE\tINSERTED.kh_KlientSklepuInternetowego = 1 \n"
                                + "\t            AND INSERTED.kh_Id NOT IN (SELECT mt_SubiektId FROM fnx_KontrahentSklepuSynch); \n"
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioKontrahentSynchDelete] ON [dbo].[kh__Kontrahent] AFTER DELETE "
                                + "AS \n"
                                + "    BEGIN \n"
                                + "        SET NOCOUNT ON; \n"
                                + "        UPDATE fnx_KontrahentSynch SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT kh_Id FROM deleted); \n"
                                + "        UPDATE fnx_KontrahentSklepuSynch SET mt_StateId = 3, mt_LastChangeDate = GetDate() WHERE mt_SubiektId IN (SELECT kh_Id FROM deleted); \n"
                                + "        DELETE FROM fnx_KlientSynch WHERE mt_SubiektId IN (SELECT kh_Id FROM deleted); \n"
                                + "        DELETE FROM fnx_Newsletter WHERE mt_SubiektId IN (SELECT kh_Id FROM deleted); \n"
                                + "    END ";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioPromocjaSynchInsert] ON [dbo].[dok_Promocja] AFTER INSERT "
                                + "AS \n"
                                + "BEGIN \n"
                                + "    SET NOCOUNT ON; \n"
                                + "    INSERT INTO [dbo].[fnx_PromocjaSynch](mt_SubiektId, mt_MultiStoreId, mt_LastSynchDate, mt_LastChangeDate, mt_StateId) \n"
                                + "        SELECT\tpc_Id, NULL, NULL, GetDate(), 1 \n"
                                + "        FROM\tINSERTED \n"
                                + "        WHERE\tpc_MultiStore = 1 AND pc_Nieaktywna = 0 \n"
                                + "    INSERT INTO [dbo].[fnx_PromocjaPoziomCenSynch](mt_SubiektPromocjaId, mt_SubiektPoziomCenId, mt_MultiStoreId, mt_LastSynchDate, mt_LastChangeDate, mt_StateId) \n"
                                + "        SELECT\tpc_Id, pc_CenyPoziom, NULL, NULL, GetDate(), 1 \n"
                                + "        FROM\tINSERTED \n"
                                + "        WHERE\tpc_MultiStore = 1 AND pc_Nieaktywna = 0 \n"
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioPromocjaSynchUpdate] ON [dbo].[dok_Promocja] AFTER UPDATE "
                                + "AS \n"
                                + "BEGIN \n"
                                + "\tSET NOCOUNT ON; \n"
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioPromocjaSynchDelete] ON [dbo].[dok_Promocja] AFTER DELETE "
                                + "AS \n"
                                + "BEGIN \n"
                                + "\tSET NOCOUNT ON; \n"
                                + "\tUPDATE\t\t[dbo].[fnx_PromocjaSynch] \n"
                                + "\t\tSET\t\tmt_StateId = 3, mt_LastChangeDate = GetDate() \n"
                                + "\t\tWHERE\tmt_SubiektId IN (SELECT pc_Id FROM DELETED) AND mt_StateId <> 3 \n"
                                + "\tUPDATE\t\t[dbo].[fnx_PromocjaPoziomCenSynch] \n"
                                + "\t\tSET\t\tmt_StateId = 3, mt_LastChangeDate = GetDate() \n"
                                + "\t\tWHERE\tmt_SubiektPromocjaId IN (SELECT pc_Id FROM DELETED) AND mt_StateId <> 3 \n"
                                + "\tUPDATE\t\t[dbo].[fnx_PromocjaTowarSynch] \n"
                                + "\t\tSET\t\tmt_StateId = 3, mt_LastChangeDate = GetDate() \n"
                                + "\t\tWHERE\tmt_SubiektPromocjaId IN (SELECT pc_Id FROM DELETED) AND mt_StateId <> 3 \n"
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioPromocjaTowarSynchInsert] ON [dbo].[dok_PromocjaTowar] AFTER INSERT " 
                                + "AS \n"
                                + "BEGIN \n"
                                + "\tSET NOCOUNT ON; \n"
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioPromocjaTowarSynchUpdate] ON [dbo].[dok_PromocjaTowar] AFTER UPDATE "
                                + "AS \n"
                                + "BEGIN \n" 
                                + "\tSET NOCOUNT ON; \n"
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioPromocjaTowarSynchDelete] ON [dbo].[dok_PromocjaTowar] AFTER DELETE "
                                + "AS \n"
                                + "BEGIN \n"
                                + "\tSET NOCOUNT ON; \n"
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioTowarSynchInsert] ON [dbo].[tw__Towar] AFTER INSERT "
                                + "AS \n"
                                + "BEGIN \n"
                                + "    SET NOCOUNT ON; \n"
                                + "    INSERT INTO [dbo].[fnx_TowarSynch] \n"
                                + "        SELECT\ttw_Id, NULL, NULL, GETDATE(), 1, NULL, NULL  \n"
                                + "        FROM\tINSERTED; \n"
                                + "    INSERT INTO [dbo].[fnx_PromocjaTowarSynch](mt_SubiektPromocjaId, mt_SubiektTowarId, mt_MultiStoreId, mt_LastSynchDate, mt_LastChangeDate, mt_StateId) \n"
                                + "        SELECT\tpc_Id, tw_Id, NULL, NULL, GetDate(), 1 \n"
                                + "        FROM\tINSERTED  \n"
                                + "                INNER JOIN dok_Promocja ON pc_TwGrId = tw_IdGrupa \n"
                                + "        WHERE\tpc_Nieaktywna = 0 AND pc_MultiStore = 1 AND pc_WyborTw = 0 AND pc_TwGrId IS NOT NULL AND tw_SklepInternet = 1; \n"
                                + "    INSERT INTO [dbo].[fnx_PromocjaTowarSynch](mt_SubiektPromocjaId, mt_SubiektTowarId, mt_MultiStoreId, mt_LastSynchDate, mt_LastChangeDate, mt_StateId) \n"
                                + "        SELECT\tpc_Id, tw_Id, NULL, NULL, GetDate(), 1 \n"
                                + "        FROM\tINSERTED \n"
                                + "                CROSS JOIN dok_Promocja \n"
                                + "        WHERE\tpc_Nieaktywna = 0 AND pc_MultiStore = 1 AND pc_WyborTw = 0 AND pc_TwGrId IS NULL AND tw_SklepInternet = 1 \n"
                                + "    INSERT INTO [dbo].[fnx_TowarKodySynch](mt_SubiektId, mt_MultiStoreId, mt_LastSynchDate, mt_LastChangeDate, mt_StateId) \n"
                                + "        SELECT\ttw_Id, NULL, NULL, GetDate(), 1 \n"
                                + "        FROM\tINSERTED \n"
                                + "        WHERE\ttw_Zablokowany = 0 AND tw_SklepInternet = 1 AND ( \n"
                                + "\t                tw_IdProducenta IS NOT NULL  \n"
                                + "\t                OR tw_PodstKodKresk NOT LIKE ''   \n"
                                + "\t                OR tw_isbn IS NOT NULL AND tw_isbn NOT LIKE '' \n"
                                + "\t                OR tw_bloz_7 IS NOT NULL AND tw_bloz_7 NOT LIKE '' \n"
                                + "\t                OR tw_bloz_12 IS NOT NULL AND tw_bloz_12 NOT LIKE '' \n"
                                + "                   OR tw_KodUProducenta IS NOT NULL AND tw_KodUProducenta NOT LIKE '') \n"
                                + "END ";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioTowarSynchUpdate] ON [dbo].[tw__Towar] AFTER UPDATE "
                                + "AS \n"
                                + "BEGIN \n"
                                + "\tSET NOCOUNT ON; \n"
                                + "\tDECLARE @del BIT, @ins BIT, @dimensionsChange BIT; \n"
                                + "\tDECLARE @id INT, @status INT; \n"
                                + "\tDECLARE @heightIns DECIMAL, @widthIns DECIMAL, @depthIns DECIMAL, @heightDel DECIMAL, @widthDel DECIMAL, @depthDel DECIMAL; \n"
                                + "\tDECLARE @ItemId INT, @GroupId INT; \n"
                                + "\tDECLARE @ForMultiStore BIT, @Deactivated BIT; \n"
                                + "\tIF ((SELECT COUNT(tw_Id) FROM INSERTED) = 1) \n"
                                + "\t\tBEGIN \n"
                                + "\t\t\tSET @del =\t(SELECT TOP 1 tw_Zablokowany | ~ tw_SklepInternet FROM DELETED); \n"
                                + "\t\t\tSET @ins =\t(SELECT TOP 1 tw_Zablokowany | ~ tw_SklepInternet FROM INSERTED); \n"
                                + "\t\t\tSET @id =\t(SELECT TOP 1 tw_Id FROM INSERTED); \n"
                                + "\t\t\tSET @dimensionsChange = ( \n"
                                + "\t\t\t\t\tSELECT TOP 1 CASE WHEN ins.tw_Wysokosc <> del.tw_Wysokosc OR ins.tw_Szerokosc <> del.tw_Szerokosc OR ins.tw_Glebokosc <> del.tw_Glebokosc THEN 1 ELSE 0 END \n"
                                + "\t\t\t\t\tFROM INSERTED ins INNER JOIN DELETED del ON ins.tw_Id = del.tw_id); \n"
                                + "\t\t\tUPDATE fnx_TowarSynch \n"
                                + "\t\t\t\tSET mt_LastChangeDate = GETDATE(),  \n"
                                + "\t\t\t\t\tmt_StateId = CASE WHEN @del = 1 AND @ins = 1 THEN 3 WHEN @del = 1 AND @ins = 0 THEN 1 WHEN @del = 0 AND @ins = 1 THEN 3 WHEN @del = 0 AND @ins = 0 THEN 2 END, \n"
                                + "\t\t\t\t\tmt_DimensionsChanged = CASE WHEN @dimensionsChange = 1 THEN CURRENT_TIMESTAMP ELSE mt_DimensionsChanged END \n"
                                + "\t\t\t\tWHERE mt_SubiektId = @id; \n"
                                + "\t\t\tIF (@del = 1 AND @ins = 0) \n"
                                + "\t\t\t\tEXEC spZenrilioAktywacjaTowaru @id; \n"
                                + "\t\t\tSELECT @GroupId = tw_IdGrupa, @Deactivated = tw_Zablokowany, @ForMultiStore = tw_SklepInternet FROM INSERTED; \n"
                                + "\t\t\tEXEC spZenrilioItemForPromotionPostUpdate @id, @GroupId, @ForMultiStore, @Deactivated \n"
                                + "\t\tEND \n"
                                + "\tELSE \n"
                                + "\t\tBEGIN \n"
                                + "\t\t\tDECLARE curDel SCROLL CURSOR \n"
                                + "\t\t\t\tFOR\tSELECT tw_Id, tw_Zablokowany | ~ tw_SklepInternet AS val, tw_Wysokosc, tw_Szerokosc, tw_Glebokosc FROM DELETEd ORDER BY tw_Id; \n"
                                + "\t\t\tDECLARE curIns SCROLL CURSOR  \n"
                                + "\t\t\t\tFOR SELECT tw_Id, tw_Zablokowany | ~ tw_SklepInternet AS val, tw_Wysokosc, tw_Szerokosc, tw_Glebokosc, tw_IdGrupa, tw_SklepInternet, tw_Zablokowany FROM INSERTED ORDER BY tw_Id; \n"
                                + "\t\t\tOPEN curDel; \n"
                                + "\t\t\tFETCH NEXT FROM curDel INTO @id, @del, @heightIns, @widthIns, @depthIns; \n"
                                + "\t\t\tOPEN curIns; \n"
                                + "\t\t\tFETCH NEXT FROM curIns INTO @id, @ins, @heightDel, @widthDel, @depthDel, @GroupId, @ForMultiStore, @Deactivated; \n"
                                + "\t\t\tWHILE @@FETCH_STATUS = 0 \n"
                                + "\t\t\tBEGIN \n"
                                + "\t\t\t\tUPDATE fnx_TowarSynch \n"
                                + "\t\t\t\tSET mt_LastChangeDate = GETDATE(), \n"
                                + "\t\t\t\t\tmt_StateId = CASE WHEN @del = 1\tAND @ins = 1 THEN 3 WHEN @del = 1 AND @ins = 0 THEN 1 WHEN @del = 0 AND @ins = 1 THEN 3 WHEN @del = 0 AND @ins = 0 THEN 2 END, \n"
                                + "\t\t\t\t\tmt_DimensionsChanged = CASE WHEN @heightIns <> @heightDel OR @widthIns <> @widthDel OR @depthIns <> @depthDel THEN CURRENT_TIMESTAMP ELSE mt_DimensionsChanged END \n"
                                + "\t\t\t\tWHERE mt_SubiektId = @id; \n"
                                + "\t\t\t\tIF (@del = 1 AND @ins = 0) \n"
                                + "\t\t\t\t\tEXEC spZenrilioAktywacjaTowaru @id; \n"
                                + "\t\t\t\tEXEC spZenrilioItemForPromotionPostUpdate @id, @GroupId, @ForMultiStore, @Deactivated \n"
                                + "\t\t\t\tFETCH NEXT FROM curDel INTO @id, @del, @heightIns, @widthIns, @depthIns; \n"
                                + "\t\t\t\tFETCH NEXT FROM curIns INTO @id ,@ins, @heightDel, @widthDel, @depthDel, @GroupId, @ForMultiStore, @Deactivated; \n"
                                + "\t\t\tEND \n"
                                + "\t\t\tCLOSE curDel; \n"
                                + "\t\t\tDEALLOCATE curDel; \n"
                                + "\t\t\tCLOSE curIns; \n"
                                + "\t\t\tDEALLOCATE curIns; \n"
                                + "\t\tEND \n"
                                + "    CREATE TABLE #ItemsWithCodesForCloud (ItemID INT NOT NULL); \n"
                                + "    INSERT INTO #ItemsWithCodesForCloud \n"
                                + "        SELECT\ttw_Id \n"
                                + "        FROM\tINSERTED \n"
                                + "        WHERE\ttw_Zablokowany = 0 AND tw_SklepInternet = 1 AND ( \n"
                                + "\t                tw_IdProducenta IS NOT NULL  \n"
                                + "\t                OR tw_PodstKodKresk NOT LIKE ''   \n"
                                + "\t                OR tw_isbn IS NOT NULL AND tw_isbn NOT LIKE '' \n"
                                + "\t                OR tw_bloz_7 IS NOT NULL AND tw_bloz_7 NOT LIKE '' \n"
                                + "\t                OR tw_bloz_12 IS NOT NULL AND tw_bloz_12 NOT LIKE '' \n"
                                + "                   OR tw_KodUProducenta IS NOT NULL AND tw_KodUProducenta NOT LIKE '') \n"
                                + "    UPDATE fnx_TowarKodySynch \n"
                                + "        SET mt_StateId = 2, mt_LastChangeDate = GetDate() \n"
                                + "        WHERE mt_SubiektId IN (SELECT ItemID FROM #ItemsWithCodesForCloud) \n"
                                + "    INSERT INTO fnx_TowarKodySynch(mt_SubiektId, mt_MultiStoreId, mt_LastSynchDate, mt_LastChangeDate, mt_StateId) \n"
                                + "        SELECT\tItemID, NULL, NULL, GetDate(), 1 \n"
                                + "        FROM\t#ItemsWithCodesForCloud \n"
                                + "        WHERE\tItemID NOT IN (SELECT mt_SubiektId FROM fnx_TowarKodySynch) \n"
                                + "    UPDATE fnx_TowarKodySynch \n"
                                + "        SET mt_StateId = 3, mt_LastChangeDate = GetDate() \n"
                                + "        WHERE\tmt_SubiektId NOT IN (SELECT ItemID FROM #ItemsWithCodesForCloud) \n"
                                + "\t\t\t\tAND mt_SubiektId IN (SELECT tw_Id FROM INSERTED) AND mt_StateId <> 3 \n"
                                + "    DROP TABLE #ItemsWithCodesForCloud \n"
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioTowarSynchDelete] ON [dbo].[tw__Towar] AFTER DELETE "
                                + "AS \n"
                                + "BEGIN \n"
                                + "    SET NOCOUNT ON; \n"
                                + "    UPDATE fnx_TowarSynch  \n"
                                + "        SET mt_StateId = 3, mt_LastChangeDate = GetDate()  \n"
                                + "        WHERE mt_SubiektId IN (SELECT tw_Id FROM DELETED) \n"
                                + "    UPDATE fnx_PromocjaTowarSynch  \n"
                                + "        SET mt_StateId = 3, mt_LastChangeDate = GetDate()  \n"
                                + "        WHERE mt_SubiektTowarId IN (SELECT tw_Id FROM DELETED) AND mt_StateId <> 3 \n"
                                + "    UPDATE fnx_TowarKodySynch \n"
                                + "        SET mt_StateId = 3, mt_LastChangeDate = GetDate() \n"
                                + "        WHERE mt_SubiektId IN (SELECT tw_Id FROM DELETED) AND mt_StateId <> 3 \n"
                                + "END ";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioAdrEwidSynchUpdate] ON [dbo].[adr__Ewid] AFTER UPDATE "
                                + "AS \n"
                                + "BEGIN \n"
                                + "    SET NOCOUNT ON; \n"
                                + "    UPDATE\tfnx_TowarKodySynch \n"
                                + "        SET\t\tmt_StateId = 2, mt_LastChangeDate = GetDate() \n"
                                + "        WHERE\tmt_StateId <> 3 \n"
                                + "                AND\tmt_SubiektId IN\t( \n"
                                + "\t                SELECT\ttw_Id \n"
                                + "\t                FROM\ttw__Towar \n"
                                + "\t                WHERE\ttw_IdProducenta IN ( \n"
                                + "\t\t\t                SELECT\tINSERTED.adr_IdObiektu \n"
                                + "\t\t\t                FROM\tINSERTED \n"
                                + "\t\t\t\t\t                INNER JOIN DELETED ON INSERTED.adr_Id = DELETED.adr_Id \n"
                                + "\t\t\t                WHERE\tINSERTED.adr_TypAdresu = 1 \n"
                                + "\t\t\t\t                AND INSERTED.adr_Nazwa NOT LIKE DELETED.adr_Nazwa)) \n"
                                + "END ";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioRabatSynchInsert] ON [dbo].[sl_Rabat] AFTER INSERT "
                                + "AS \n"
                                + "BEGIN \n"
                                + "\tSET NOCOUNT ON; \n"
                                + "\tINSERT INTO [dbo].[fnx_SlRabatSynch](mt_SubiektId, mt_StateId) \n"
                                + "\t\tSELECT\trt_Id, 1 \n"
                                + "\t\tFROM\tINSERTED \n"
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioRabatSynchUpdate] ON [dbo].[sl_Rabat] AFTER UPDATE "
                                + "AS \n"
                                + "BEGIN \n"
                                + "\tSET NOCOUNT ON; \n"
                                + "\tUPDATE [dbo].[fnx_SlRabatSynch] \n"
                                + "\t\tSET mt_StateId = 2, mt_LastChangeDate = GetDate() \n"
                                + "\t\tWHERE mt_SubiektId IN (SELECT rt_Id FROM INSERTED) \n"
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "CREATE TRIGGER [dbo].[ZenrilioRabatSynchDelete] ON [dbo].[sl_Rabat] AFTER DELETE "
                                + "AS \n"
                                + "BEGIN \n"
                                + "\tSET NOCOUNT ON; \n"
                                + "\tUPDATE [dbo].[fnx_SlRabatSynch] \n"
                                + "\t\tSET mt_StateId = 3, mt_LastChangeDate = GetDate() \n"
                                + "\t\tWHERE mt_SubiektId IN (SELECT rt_Id FROM DELETED) AND mt_StateId <> 3 \n"
                                + "END";
            command.ExecuteNonQuery();

            command.CommandText = "UPDATE fnx__Zenrilio SET mt_TriggersEnabled = 1";
            command.ExecuteNonQuery();
#endif
        }
        #endregion
    }
}
