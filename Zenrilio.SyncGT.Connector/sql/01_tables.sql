-- The synchronizer's own tables in the ERP (GT) database: the settings row (fnx__Zenrilio) and one change-tracking
-- table per kind of data sent to the shop (fnx_*Synch, fnx_Newsletter). The connector fills them (FillData), its
-- triggers on the ERP tables keep them up to date (mt_StateId 1 new, 2 changed, 3 deleted, mt_LastChangeDate), and
-- the Mark methods record the shop's id (mt_MultiStoreId) and the time sent (mt_LastSynchDate). A row waits to be
-- sent while mt_LastSynchDate IS NULL OR mt_LastSynchDate <= mt_LastChangeDate.
-- The triggers insert into these tables without a column list, so the columns keep the order of those inserts and
-- the identity key mt_Id comes last.
-- Batches are separated by GO lines.

CREATE TABLE fnx__Zenrilio (
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    mt_ApiKey nvarchar(max) NULL,
    mt_SyncState tinyint NULL,
    mt_SyncMachine nvarchar(255) NULL,
    mt_TriggersEnabled bit NULL,
    mt_LastSyncDate datetime NULL,
    mt_AmountOfProducts int NULL,
    mt_AmountOfPictures int NULL,
    mt_LicenseExpirationDate datetime NULL,
    mt_LicenseDescription nvarchar(max) NULL,
    mt_LicenseType int NULL,
    mt_LicenseStatus int NULL,
    mt_WebsiteAddress nvarchar(255) NULL,
    mt_WebsiteAdminEmail nvarchar(255) NULL,
    mt_WebsiteStatus int NULL,
    mt_WebsiteName nvarchar(255) NULL,
    mt_WebsiteType int NULL,
    mt_WizardAddress nvarchar(255) NULL,
    mt_NewOrders int NULL
)
GO

-- The settings row as a new installation holds it (state NotSet, no key), the same row FillData adds to an empty table.
INSERT INTO fnx__Zenrilio (mt_SyncState, mt_ApiKey) VALUES (0, '')
GO

-- Tables keyed by one ERP id (mt_SubiektId).
CREATE TABLE fnx_FirmaSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_GrupaTwSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_KategoriaSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_KontrahentSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_KontrahentSklepuSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
-- mt_Active: the warehouse is one of the shop's active warehouses (SaveAndProcessSyncSettings); only their stock is sent.
CREATE TABLE fnx_MagazynSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Active bit NOT NULL DEFAULT 1,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
-- One row for the product parameters (tw_Parametr): the shop ids of the ten price levels.
CREATE TABLE fnx_ParametrSynch (
    mt_SubiektId int NULL,
    mt_MultiStoreId1 int NULL, mt_MultiStoreId2 int NULL, mt_MultiStoreId3 int NULL, mt_MultiStoreId4 int NULL, mt_MultiStoreId5 int NULL,
    mt_MultiStoreId6 int NULL, mt_MultiStoreId7 int NULL, mt_MultiStoreId8 int NULL, mt_MultiStoreId9 int NULL, mt_MultiStoreId10 int NULL,
    mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_PlatnoscSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_PoleWlasneSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_SlCechaTwSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_SlWalutaSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_StawkaVatSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
-- mt_DimensionsChanged: when the product's dimensions last changed (tw__Towar trigger). mt_HistoryMultistoreId: the
-- product's last shop id, kept after the link is cleared, so order items still find the product
-- (spZenrilioTowarSynch records it).
CREATE TABLE fnx_TowarSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_DimensionsChanged datetime NULL, mt_HistoryMultistoreId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_SlModelTwSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_SlWlasciwoscTwSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_SlWlasciwoscCechaTwSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_PromocjaSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_SlRabatSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
-- Price-comparison attributes (codes, producer) of the shop's products: mt_SubiektId is the product (tw_Id).
CREATE TABLE fnx_TowarKodySynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO

-- Tables of product-dependent rows: mt_SubiektProductId is the product (tw_Id).
CREATE TABLE fnx_CechaTwSynch (
    mt_SubiektId int NULL, mt_SubiektProductId int NULL,
    mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE fnx_ZdjecieTwSynch (
    mt_SubiektId int NULL, mt_SubiektProductId int NULL,
    mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
-- A product price (tw_Cena) becomes one shop price per price level: mt_MultiStoreId1..10.
CREATE TABLE fnx_CenaTwSynch (
    mt_SubiektId int NULL, mt_SubiektProductId int NULL,
    mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_MultiStoreId1 int NULL, mt_MultiStoreId2 int NULL, mt_MultiStoreId3 int NULL, mt_MultiStoreId4 int NULL, mt_MultiStoreId5 int NULL,
    mt_MultiStoreId6 int NULL, mt_MultiStoreId7 int NULL, mt_MultiStoreId8 int NULL, mt_MultiStoreId9 int NULL, mt_MultiStoreId10 int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
-- Stock has no id of its own: one row per product and warehouse (tw_Stan); the shop knows it by mt_Id.
CREATE TABLE fnx_StanSynch (
    mt_SubiektProductId int NULL, mt_SubiektWarehouseId int NULL,
    mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
-- A promotion's price level (dok_Promocja.pc_CenyPoziom, 1..10); the shop knows it by mt_Id.
CREATE TABLE fnx_PromocjaPoziomCenSynch (
    mt_SubiektPromocjaId int NULL, mt_SubiektPoziomCenId int NULL,
    mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
-- A product covered by a promotion; the shop knows it by mt_Id.
CREATE TABLE fnx_PromocjaTowarSynch (
    mt_SubiektPromocjaId int NULL, mt_SubiektTowarId int NULL,
    mt_MultiStoreId int NULL, mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL, mt_StateId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO

-- The ERP document made for a shop order (mt_MultiStoreId is the order id): the starting document ("first"), its
-- state and kind (DocStatusAPI, StartingDocumentTypeAPI), the document that realised it and whether it is paid.
CREATE TABLE fnx_DocSynch (
    mt_MultiStoreId int NULL, mt_StateId int NULL,
    mt_FirstDocId int NULL, mt_FirstTypeId int NULL, mt_FirstStateId int NULL,
    mt_SecondDocId int NULL, mt_SecondTypeId int NULL, mt_SecondStateId int NULL,
    mt_Description nvarchar(max) NULL,
    mt_LastSynchDate datetime NULL, mt_LastChangeDate datetime NULL,
    mt_FirstDocRealisationDocumentId int NULL, mt_IsPaid bit NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
-- Customers made from shop orders: ERP customer and shop customer id.
CREATE TABLE fnx_KlientSynch (
    mt_SubiektId int NULL, mt_MultiStoreId int NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
-- Newsletter consents: mt_Direction 1 = from the ERP to the shop, 0 = changed in the shop (mt_ZenrilioId).
CREATE TABLE fnx_Newsletter (
    mt_SubiektId int NULL, mt_ZenrilioId int NULL, mt_Direction int NULL, mt_Email nvarchar(255) NULL, mt_DoSubscribe bit NULL,
    mt_Id int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
