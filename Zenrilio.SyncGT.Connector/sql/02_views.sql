-- The synchronizer's views in the ERP (GT) database: for each kind of data, the rows waiting to be sent to the shop
-- (tracking row new or changed, mt_StateId 1 or 2, not sent since its last change) with the ERP columns the
-- connector reads and the shop ids (mt_MultiStoreId) of the rows they refer to. Needs 01_tables.sql.
-- Batches are separated by GO lines.

-- The company (one row, read whether sent or not: the reader compares the dates itself). Its address is the
-- adr__Ewid row of type 8, its bank account the main rb__RachBankowy row of the same type.
CREATE VIEW vwZenrilioFirmaSync AS
SELECT  f.mt_SubiektId AS SubiektId, f.mt_MultiStoreId AS MultiStoreId, f.mt_StateId AS StateId,
        f.mt_LastSynchDate, f.mt_LastChangeDate,
        pd.pd_Regon, pd.pd_WWW, pd.pd_Email,
        a.adr_Nazwa, a.adr_NazwaPelna, a.adr_Telefon, a.adr_Faks, a.adr_NIP, a.adr_Symbol,
        a.adr_Ulica, a.adr_NrDomu, a.adr_NrLokalu, a.adr_Kod, a.adr_Miejscowosc, a.adr_Poczta, a.adr_Gmina, a.adr_Powiat,
        woj.woj_Nazwa AS NazwaWojewodztwa, pa.pa_Nazwa AS NazwaPanstwa,
        bn.bn_Nazwa AS NazwaBanku, rb.rb_Nazwa AS NazwaRachunku, rb.rb_Numer AS NumerRachunku
FROM    fnx_FirmaSynch f
        CROSS JOIN pd__Podmiot pd
        LEFT JOIN adr__Ewid a ON a.adr_IdObiektu = pd.pd_Id AND a.adr_TypAdresu = 8
        LEFT JOIN sl_Wojewodztwo woj ON woj.woj_Id = a.adr_IdWojewodztwo
        LEFT JOIN sl_Panstwo pa ON pa.pa_Id = a.adr_IdPanstwo
        LEFT JOIN rb__RachBankowy rb ON rb.rb_IdObiektu = pd.pd_Id AND rb.rb_TypObiektu = 8 AND rb.rb_Podstawowy = 1
        LEFT JOIN sl_Bank bn ON bn.bn_Id = rb.rb_IdBank
GO

CREATE VIEW vwZenrilioGrupaTwSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId, g.grt_Nazwa
FROM    fnx_GrupaTwSynch s
        INNER JOIN sl_GrupaTw g ON g.grt_Id = s.mt_SubiektId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

CREATE VIEW vwZenrilioKategoriaSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId, k.kat_Nazwa, k.kat_Podtytul
FROM    fnx_KategoriaSynch s
        INNER JOIN sl_Kategoria k ON k.kat_Id = s.mt_SubiektId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

CREATE VIEW vwZenrilioMagazynSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId,
        m.mag_Nazwa, m.mag_Symbol, m.mag_Opis, m.mag_Glowny
FROM    fnx_MagazynSynch s
        INNER JOIN sl_Magazyn m ON m.mag_Id = s.mt_SubiektId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

CREATE VIEW vwZenrilioStawkaVATSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId,
        v.vat_Nazwa, v.vat_Stawka, v.vat_Symbol
FROM    fnx_StawkaVatSynch s
        INNER JOIN sl_StawkaVAT v ON v.vat_Id = s.mt_SubiektId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

CREATE VIEW vwZenrilioSlWalutaSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId,
        w.wl_Nazwa, w.wl_Symbol, w.wl_LiczbaJednostek, w.wl_Aktywna
FROM    fnx_SlWalutaSynch s
        INNER JOIN sl_Waluta w ON w.wl_Id = s.mt_SubiektId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

-- Features (sl_CechaTw).
CREATE VIEW vwZenrilioSlCechaTwSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId, c.ctw_Nazwa
FROM    fnx_SlCechaTwSynch s
        INNER JOIN sl_CechaTw c ON c.ctw_Id = s.mt_SubiektId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

-- Product variant groups (sl_ModelTw).
CREATE VIEW vwZenrilioSlModelTwSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId, m.mdt_Nazwa AS Nazwa
FROM    fnx_SlModelTwSynch s
        INNER JOIN sl_ModelTw m ON m.mdt_Id = s.mt_SubiektId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

-- Feature keys (sl_WlasciwCechTw).
CREATE VIEW vwZenrilioSlWlasciwoscTwSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId, w.wct_Nazwa AS Nazwa
FROM    fnx_SlWlasciwoscTwSynch s
        INNER JOIN sl_WlasciwCechTw w ON w.wct_Id = s.mt_SubiektId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

-- Feature of a feature key (sl_WlasciwoscCecha): the shop ids of the feature and the key (null until they are sent;
-- the reader skips such rows).
CREATE VIEW vwZenrilioSlWlasciwoscCechaTwSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId,
        c.mt_MultiStoreId AS ZenrilioFeatureId, k.mt_MultiStoreId AS ZenrilioFeatureKeyId
FROM    fnx_SlWlasciwoscCechaTwSynch s
        INNER JOIN sl_WlasciwoscCecha w ON w.wch_Id = s.mt_SubiektId
        LEFT JOIN fnx_SlCechaTwSynch c ON c.mt_SubiektId = w.wch_IdCecha
        LEFT JOIN fnx_SlWlasciwoscTwSynch k ON k.mt_SubiektId = w.wch_IdWlasciwosc
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

-- Features of products (tw_CechaTw) whose product and feature are in the shop; the feature's key, if any.
CREATE VIEW vwZenrilioCechaTw AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId,
        t.mt_MultiStoreId AS ProductMultiStoreId, c.mt_MultiStoreId AS ProductAttributeMultiStoreId,
        (SELECT MIN(k.mt_MultiStoreId) FROM sl_WlasciwoscCecha w INNER JOIN fnx_SlWlasciwoscTwSynch k ON k.mt_SubiektId = w.wch_IdWlasciwosc
         WHERE w.wch_IdCecha = ch.cht_IdCecha) AS ZenrilioFeatureKeyId
FROM    fnx_CechaTwSynch s
        INNER JOIN tw_CechaTw ch ON ch.cht_Id = s.mt_SubiektId
        INNER JOIN fnx_TowarSynch t ON t.mt_SubiektId = ch.cht_IdTowar
        INNER JOIN fnx_SlCechaTwSynch c ON c.mt_SubiektId = ch.cht_IdCecha
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
        AND t.mt_MultiStoreId IS NOT NULL AND c.mt_MultiStoreId IS NOT NULL
GO

-- Stock (tw_Stan) of the shop's products in the shop's active warehouses; the shop knows a stock row by mt_Id.
CREATE VIEW vwZenrilioStanSync AS
SELECT  s.mt_Id AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId,
        m.mt_MultiStoreId AS mt_MultiStoreWareHouseId, t.mt_MultiStoreId AS mt_MultiStoreTowarId, st.st_Stan
FROM    fnx_StanSynch s
        INNER JOIN tw_Stan st ON st.st_TowId = s.mt_SubiektProductId AND st.st_MagId = s.mt_SubiektWarehouseId
        INNER JOIN fnx_TowarSynch t ON t.mt_SubiektId = s.mt_SubiektProductId
        INNER JOIN fnx_MagazynSynch m ON m.mt_SubiektId = s.mt_SubiektWarehouseId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
        AND t.mt_MultiStoreId IS NOT NULL AND m.mt_MultiStoreId IS NOT NULL AND m.mt_Active = 1
GO

-- The ERP documents made for shop orders: the starting document's number, its state (5 Zrealizowany once a document
-- realised it, else as recorded), the realising document's number and the shop id of the document's warehouse.
CREATE VIEW vwZenrilioDokumentSync AS
SELECT  s.mt_Id AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId, s.mt_Description AS Description,
        s.mt_FirstDocId AS firstDocId, s.mt_FirstTypeId AS firstDocTyp, d.dok_NrPelny AS firstDocNrPelny,
        CASE WHEN s.mt_FirstStateId = 1 AND r.dok_Id IS NOT NULL THEN 5 ELSE s.mt_FirstStateId END AS firstDocStatus,
        COALESCE(s.mt_IsPaid, CAST(0 AS bit)) AS isPaid,
        r.dok_NrPelny AS firstDocRealisationDocumentNumber,
        m.mt_MultiStoreId AS WarehouseId
FROM    fnx_DocSynch s
        LEFT JOIN dok__Dokument d ON d.dok_Id = s.mt_FirstDocId
        LEFT JOIN dok__Dokument r ON r.dok_Id = s.mt_FirstDocRealisationDocumentId
        LEFT JOIN fnx_MagazynSynch m ON m.mt_SubiektId = d.dok_MagId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

CREATE VIEW vwZenrilioPlatnoscSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId, fp.fp_Nazwa, fp.fp_Typ
FROM    fnx_PlatnoscSynch s
        INNER JOIN sl_FormaPlatnosci fp ON fp.fp_Id = s.mt_SubiektId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

-- The shop's customers (kh_KlientSklepuInternetowego): main address (adr__Ewid type 1), the shop id of their
-- discount (when kh_StosujRabatWMultistore) and of their price level (kh_Cena, 1..10).
CREATE VIEW vwZenrilioKontrahentSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId,
        k.kh_Osoba AS CustomerIsNaturalPerson, a.adr_Nazwa AS CustomerName, a.adr_NazwaPelna AS CustomerFullName,
        k.kh_Symbol AS CustomerSymbol, a.adr_NIP AS CustomerNIP, k.kh_REGON AS CustomerREGON,
        a.adr_Telefon AS CustomerPhone, k.kh_EMail AS CustomerEmail,
        a.adr_Ulica AS AddressStreet, a.adr_NrDomu AS AddressStreetNumber, a.adr_NrLokalu AS AddressLocalNumber,
        a.adr_Kod AS AddressPostCode, a.adr_Miejscowosc AS AddressCity,
        woj.woj_Nazwa AS AddressCounty, pa.pa_Nazwa AS AddressCountry,
        r.mt_MultiStoreId AS DiscountMultistoreId,
        CASE k.kh_Cena WHEN 1 THEN p.mt_MultiStoreId1 WHEN 2 THEN p.mt_MultiStoreId2 WHEN 3 THEN p.mt_MultiStoreId3
            WHEN 4 THEN p.mt_MultiStoreId4 WHEN 5 THEN p.mt_MultiStoreId5 WHEN 6 THEN p.mt_MultiStoreId6 WHEN 7 THEN p.mt_MultiStoreId7
            WHEN 8 THEN p.mt_MultiStoreId8 WHEN 9 THEN p.mt_MultiStoreId9 WHEN 10 THEN p.mt_MultiStoreId10 END AS PriceLevelMultistoreId
FROM    fnx_KontrahentSklepuSynch s
        INNER JOIN kh__Kontrahent k ON k.kh_Id = s.mt_SubiektId
        LEFT JOIN adr__Ewid a ON a.adr_IdObiektu = k.kh_Id AND a.adr_TypAdresu = 1
        LEFT JOIN sl_Wojewodztwo woj ON woj.woj_Id = a.adr_IdWojewodztwo
        LEFT JOIN sl_Panstwo pa ON pa.pa_Id = a.adr_IdPanstwo
        LEFT JOIN fnx_SlRabatSynch r ON r.mt_SubiektId = k.kh_IdRabat AND k.kh_StosujRabatWMultistore = 1
        LEFT JOIN fnx_ParametrSynch p ON 1 = 1
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

-- Producers: the customers that some product names as its producer (tw_IdProducenta).
CREATE VIEW vwZenrilioProducentSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId,
        k.kh_Symbol, k.kh_REGON, k.kh_WWW, k.kh_EMail,
        a.adr_Nazwa, a.adr_NazwaPelna, a.adr_NIP, a.adr_Telefon, a.adr_Faks
FROM    fnx_KontrahentSynch s
        INNER JOIN kh__Kontrahent k ON k.kh_Id = s.mt_SubiektId
        LEFT JOIN adr__Ewid a ON a.adr_IdObiektu = k.kh_Id AND a.adr_TypAdresu = 1
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
        AND k.kh_Id IN (SELECT tw_IdProducenta FROM tw__Towar)
GO

-- The price levels (tw_Parametr) with their shop ids. Read whether sent or not: the product prices are built from
-- it every time.
CREATE VIEW vwZenrilioParametrSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_StateId AS StateId,
        s.mt_MultiStoreId1 AS MultiStoreId1, s.mt_MultiStoreId2 AS MultiStoreId2, s.mt_MultiStoreId3 AS MultiStoreId3,
        s.mt_MultiStoreId4 AS MultiStoreId4, s.mt_MultiStoreId5 AS MultiStoreId5, s.mt_MultiStoreId6 AS MultiStoreId6,
        s.mt_MultiStoreId7 AS MultiStoreId7, s.mt_MultiStoreId8 AS MultiStoreId8, s.mt_MultiStoreId9 AS MultiStoreId9,
        s.mt_MultiStoreId10 AS MultiStoreId10,
        p.twp_NazwaCeny1, p.twp_NazwaCeny2, p.twp_NazwaCeny3, p.twp_NazwaCeny4, p.twp_NazwaCeny5,
        p.twp_NazwaCeny6, p.twp_NazwaCeny7, p.twp_NazwaCeny8, p.twp_NazwaCeny9, p.twp_NazwaCeny10,
        p.twp_WalutaCeny1, p.twp_WalutaCeny2, p.twp_WalutaCeny3, p.twp_WalutaCeny4, p.twp_WalutaCeny5,
        p.twp_WalutaCeny6, p.twp_WalutaCeny7, p.twp_WalutaCeny8, p.twp_WalutaCeny9, p.twp_WalutaCeny10
FROM    fnx_ParametrSynch s
        INNER JOIN tw_Parametr p ON p.twp_Id = s.mt_SubiektId
GO

-- The names of the product custom fields (tw_Parametr).
CREATE VIEW vwZenrilioPoleWlasneSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId,
        p.twp_Nazwa1, p.twp_Nazwa2, p.twp_Nazwa3, p.twp_Nazwa4, p.twp_Nazwa5, p.twp_Nazwa6, p.twp_Nazwa7, p.twp_Nazwa8
FROM    fnx_PoleWlasneSynch s
        INNER JOIN tw_Parametr p ON p.twp_Id = s.mt_SubiektId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

-- Promotions: for all products when neither a group nor a product list limits them, for all price levels when no
-- level is set.
CREATE VIEW vwZenrilioPromocjaSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId,
        pc.pc_Symbol AS PromotionSymbol, pc.pc_Nazwa AS PromotionName, pc.pc_Opis AS PromotionDescription,
        pc.pc_DataOd AS PromotionFrom, pc.pc_DataDo AS PromotionTo,
        CAST(CASE WHEN pc.pc_WyborTw = 0 AND pc.pc_TwGrId IS NULL THEN 1 ELSE 0 END AS bit) AS PromotionForAllProducts,
        CAST(CASE WHEN COALESCE(pc.pc_CenyPoziom, 0) = 0 THEN 1 ELSE 0 END AS bit) AS PromotionForAllPriceLevels,
        pc.pc_Rabat AS PromotionPercentDiscount
FROM    fnx_PromocjaSynch s
        INNER JOIN dok_Promocja pc ON pc.pc_Id = s.mt_SubiektId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

-- The price level of a promotion, once the promotion and the level are in the shop.
CREATE VIEW vwZenrilioPromocjaPoziomCenSync AS
SELECT  v.SubiektId, v.MultiStoreId, v.StateId, v.PromotionZenrilioId, v.PriceLevelZenrilioId
FROM    (SELECT s.mt_Id AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId,
                pr.mt_MultiStoreId AS PromotionZenrilioId,
                CASE s.mt_SubiektPoziomCenId WHEN 1 THEN p.mt_MultiStoreId1 WHEN 2 THEN p.mt_MultiStoreId2 WHEN 3 THEN p.mt_MultiStoreId3
                    WHEN 4 THEN p.mt_MultiStoreId4 WHEN 5 THEN p.mt_MultiStoreId5 WHEN 6 THEN p.mt_MultiStoreId6 WHEN 7 THEN p.mt_MultiStoreId7
                    WHEN 8 THEN p.mt_MultiStoreId8 WHEN 9 THEN p.mt_MultiStoreId9 WHEN 10 THEN p.mt_MultiStoreId10 END AS PriceLevelZenrilioId
         FROM   fnx_PromocjaPoziomCenSynch s
                INNER JOIN fnx_PromocjaSynch pr ON pr.mt_SubiektId = s.mt_SubiektPromocjaId
                CROSS JOIN fnx_ParametrSynch p
         WHERE  s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)) v
WHERE   v.PromotionZenrilioId IS NOT NULL AND v.PriceLevelZenrilioId IS NOT NULL
GO

-- A product covered by a promotion, once the promotion and the product are in the shop.
CREATE VIEW vwZenrilioPromocjaTowarSync AS
SELECT  s.mt_Id AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId,
        pr.mt_MultiStoreId AS PromotionZenrilioId, t.mt_MultiStoreId AS ProductZenrilioId
FROM    fnx_PromocjaTowarSynch s
        INNER JOIN fnx_PromocjaSynch pr ON pr.mt_SubiektId = s.mt_SubiektPromocjaId
        INNER JOIN fnx_TowarSynch t ON t.mt_SubiektId = s.mt_SubiektTowarId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
        AND pr.mt_MultiStoreId IS NOT NULL AND t.mt_MultiStoreId IS NOT NULL
GO

-- Discounts (sl_Rabat).
CREATE VIEW vwZenrilioSlRabatSync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId,
        r.rt_Nazwa AS NazwaRabatu, r.rt_Procent AS ProcentRabatu
FROM    fnx_SlRabatSynch s
        INNER JOIN sl_Rabat r ON r.rt_Id = s.mt_SubiektId
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO

-- Price-comparison attributes of products: codes and the producer's name (its main address).
CREATE VIEW vwZenrilioTowarKodySync AS
SELECT  s.mt_SubiektId AS SubiektId, s.mt_MultiStoreId AS MultiStoreId, s.mt_StateId AS StateId,
        a.adr_Nazwa AS Producent, tw.tw_PodstKodKresk AS KodEAN, tw.tw_isbn AS KodISBN,
        tw.tw_bloz_7 AS KodBLOZ7, tw.tw_bloz_12 AS KodBLOZ12, tw.tw_KodUProducenta AS KodUProducenta
FROM    fnx_TowarKodySynch s
        INNER JOIN tw__Towar tw ON tw.tw_Id = s.mt_SubiektId
        LEFT JOIN adr__Ewid a ON a.adr_IdObiektu = tw.tw_IdProducenta AND a.adr_TypAdresu = 1
WHERE   s.mt_StateId IN (1, 2) AND (s.mt_LastSynchDate IS NULL OR s.mt_LastSynchDate <= s.mt_LastChangeDate)
GO
