-- The synchronizer's procedures in the ERP (GT) database. Needs 01_tables.sql.
-- Batches are separated by GO lines.

-- One page (1, 2, ...) of the products waiting to be sent (new or changed, not sent since), in product order. Only
-- the shop's products (tw_SklepInternet, not blocked) count, and of them only the first @ProductsLimit (0: all), the
-- number the licence allows. Products changed after @SyncDate (start of this sync, text yyyy-mm-ddThh:mi:ss.mmm)
-- wait for the next sync. Each call first records the shop ids the last page got as the products' history ids.
CREATE PROCEDURE spZenrilioTowarSynch
    @PackageSize int,
    @Page int,
    @ProductsLimit int,
    @SyncDate nvarchar(30)
AS
BEGIN
    SET NOCOUNT ON;

    UPDATE fnx_TowarSynch SET mt_HistoryMultistoreId = mt_MultiStoreId
    WHERE mt_MultiStoreId IS NOT NULL AND (mt_HistoryMultistoreId IS NULL OR mt_HistoryMultistoreId <> mt_MultiStoreId);

    SELECT  q.SubiektId, q.MultiStoreId,
            q.tw_Nazwa, q.tw_Rodzaj, q.tw_Symbol, q.tw_Opis, q.tw_JednMiary, q.tw_PKWiU, q.tw_PodstKodKresk, q.tw_WWW, q.tw_Uwagi,
            q.tw_Objetosc, q.tw_Masa, q.tw_Wysokosc, q.tw_Szerokosc, q.tw_Glebokosc, q.tw_Charakter,
            q.tw_Usuniety, q.tw_Zablokowany, q.tw_SklepInternet,
            q.tw_Pole1, q.tw_Pole2, q.tw_Pole3, q.tw_Pole4, q.tw_Pole5, q.tw_Pole6, q.tw_Pole7, q.tw_Pole8,
            q.mt_MultiStoreGroupId, q.mt_MultiStoreVatId, q.mt_MultiStoreProducerId, q.mt_MultiStoreModelId
    FROM    (SELECT p.*, ROW_NUMBER() OVER (ORDER BY p.SubiektId) AS PageNr
             FROM   (SELECT s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId,
                            s.mt_StateId, s.mt_LastSynchDate, s.mt_LastChangeDate,
                            tw.tw_Nazwa, tw.tw_Rodzaj, tw.tw_Symbol, tw.tw_Opis, tw.tw_JednMiary, tw.tw_PKWiU, tw.tw_PodstKodKresk, tw.tw_WWW, tw.tw_Uwagi,
                            tw.tw_Objetosc, tw.tw_Masa, tw.tw_Wysokosc, tw.tw_Szerokosc, tw.tw_Glebokosc, tw.tw_Charakter,
                            tw.tw_Usuniety, tw.tw_Zablokowany, tw.tw_SklepInternet,
                            tw.tw_Pole1, tw.tw_Pole2, tw.tw_Pole3, tw.tw_Pole4, tw.tw_Pole5, tw.tw_Pole6, tw.tw_Pole7, tw.tw_Pole8,
                            g.mt_MultiStoreId AS mt_MultiStoreGroupId, v.mt_MultiStoreId AS mt_MultiStoreVatId,
                            pr.mt_MultiStoreId AS mt_MultiStoreProducerId,
                            (SELECT MIN(m.mt_MultiStoreId) FROM sl_ModelTowar mt INNER JOIN fnx_SlModelTwSynch m ON m.mt_SubiektId = mt.mtw_IdModel
                             WHERE mt.mtw_IdTowar = tw.tw_Id) AS mt_MultiStoreModelId,
                            ROW_NUMBER() OVER (ORDER BY tw.tw_Id) AS Nr
                     FROM   fnx_TowarSynch s
                            INNER JOIN tw__Towar tw ON tw.tw_Id = s.mt_SubiektId
                            LEFT JOIN fnx_GrupaTwSynch g ON g.mt_SubiektId = tw.tw_IdGrupa
                            LEFT JOIN fnx_StawkaVatSynch v ON v.mt_SubiektId = tw.tw_IdVatSp
                            LEFT JOIN fnx_KontrahentSynch pr ON pr.mt_SubiektId = tw.tw_IdProducenta
                     WHERE  tw.tw_SklepInternet = 1 AND tw.tw_Zablokowany = 0) p
             WHERE  (@ProductsLimit <= 0 OR p.Nr <= @ProductsLimit)
                    AND p.mt_StateId IN (1, 2) AND (p.mt_LastSynchDate IS NULL OR p.mt_LastSynchDate <= p.mt_LastChangeDate)
                    AND (p.mt_LastChangeDate IS NULL OR p.mt_LastChangeDate <= CAST(@SyncDate AS datetime))) q
    WHERE   q.PageNr > (@Page - 1) * @PackageSize AND q.PageNr <= @Page * @PackageSize
    ORDER BY q.SubiektId;
END
GO

-- A product shown in the shop again (tw__Towar trigger). When the shop no longer has it (its link was cleared on
-- deletion), its pictures, features, stock and prices are sent again as new.
CREATE PROCEDURE spZenrilioAktywacjaTowaru
    @Id int
AS
BEGIN
    SET NOCOUNT ON;

    UPDATE fnx_ZdjecieTwSynch SET mt_MultiStoreId = NULL, mt_LastSynchDate = NULL, mt_LastChangeDate = NULL, mt_StateId = 1
    WHERE mt_SubiektProductId = @Id AND mt_StateId <> 3
        AND @Id IN (SELECT mt_SubiektId FROM fnx_TowarSynch WHERE mt_MultiStoreId IS NULL);

    UPDATE fnx_CechaTwSynch SET mt_MultiStoreId = NULL, mt_LastSynchDate = NULL, mt_LastChangeDate = NULL, mt_StateId = 1
    WHERE mt_SubiektProductId = @Id AND mt_StateId <> 3
        AND @Id IN (SELECT mt_SubiektId FROM fnx_TowarSynch WHERE mt_MultiStoreId IS NULL);

    UPDATE fnx_StanSynch SET mt_MultiStoreId = NULL, mt_LastSynchDate = NULL, mt_LastChangeDate = NULL, mt_StateId = 1
    WHERE mt_SubiektProductId = @Id AND mt_StateId <> 3
        AND @Id IN (SELECT mt_SubiektId FROM fnx_TowarSynch WHERE mt_MultiStoreId IS NULL);

    UPDATE fnx_CenaTwSynch SET mt_MultiStoreId1 = NULL, mt_MultiStoreId2 = NULL, mt_MultiStoreId3 = NULL, mt_MultiStoreId4 = NULL,
        mt_MultiStoreId5 = NULL, mt_MultiStoreId6 = NULL, mt_MultiStoreId7 = NULL, mt_MultiStoreId8 = NULL, mt_MultiStoreId9 = NULL,
        mt_MultiStoreId10 = NULL, mt_LastSynchDate = NULL, mt_LastChangeDate = NULL, mt_StateId = 1
    WHERE mt_SubiektProductId = @Id AND mt_StateId <> 3
        AND @Id IN (SELECT mt_SubiektId FROM fnx_TowarSynch WHERE mt_MultiStoreId IS NULL);
END
GO

-- After a product changed (tw__Towar trigger): the promotions that cover it follow its group and its visibility in
-- the shop, by the rule of the first fill: active shop promotions for all products, for its group, or listing it
-- (dok_PromocjaTowar). Pairs it left are deleted (state 3), pairs it joined are added.
CREATE PROCEDURE spZenrilioItemForPromotionPostUpdate
    @Id int,
    @GroupId int,
    @ForMultiStore bit,
    @Deactivated bit
AS
BEGIN
    SET NOCOUNT ON;

    UPDATE fnx_PromocjaTowarSynch SET mt_StateId = 3, mt_LastChangeDate = GETDATE()
    WHERE mt_SubiektTowarId = @Id AND mt_StateId <> 3
        AND (@ForMultiStore = 0 OR @Deactivated = 1 OR mt_SubiektPromocjaId NOT IN (
            SELECT pc_Id FROM dok_Promocja
            WHERE pc_Nieaktywna = 0 AND pc_MultiStore = 1
                AND (pc_WyborTw = 0 AND (pc_TwGrId IS NULL OR pc_TwGrId = @GroupId)
                    OR pc_WyborTw = 1 AND pc_Id IN (SELECT pct_IdPromocja FROM dok_PromocjaTowar WHERE pct_IdTowaru = @Id))));

    INSERT INTO fnx_PromocjaTowarSynch (mt_SubiektPromocjaId, mt_SubiektTowarId, mt_MultiStoreId, mt_LastSynchDate, mt_LastChangeDate, mt_StateId)
    SELECT pc_Id, @Id, NULL, NULL, GETDATE(), 1
    FROM dok_Promocja
    WHERE @ForMultiStore = 1 AND @Deactivated = 0
        AND pc_Nieaktywna = 0 AND pc_MultiStore = 1
        AND (pc_WyborTw = 0 AND (pc_TwGrId IS NULL OR pc_TwGrId = @GroupId)
            OR pc_WyborTw = 1 AND pc_Id IN (SELECT pct_IdPromocja FROM dok_PromocjaTowar WHERE pct_IdTowaru = @Id))
        AND pc_Id NOT IN (SELECT mt_SubiektPromocjaId FROM fnx_PromocjaTowarSynch WHERE mt_SubiektTowarId = @Id AND mt_StateId <> 3);
END
GO
