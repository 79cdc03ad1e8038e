/*
 * Saves incoming sync settings into the local SQL database through Simple.Data dynamic tables. The
 * stored settings row is read first. When it holds a license description, its picture and product
 * amounts are compared with the incoming ones and change handlers run. The row's fields are then
 * overwritten. Warehouse active flags in fnx_MagazynSynch are rebuilt from the incoming list, and
 * the settings row is written back last.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using Simple.Data;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.SyncGT.Connector;
using Zenrilio.SyncGT.Connector.Security;
using System.Management;


namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        /// <summary>
        /// Applies settings only when the fnx__Zenrilio table already has a row; with no row nothing
        /// is written, including warehouse flags and the last sync date.
        /// </summary>
        public void SaveAndProcessSyncSettings(SyncSettingsDtoAPI syncSettings)
        {
            // Access is checked against the initialization flag before any connection is opened or
            // data read.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // The `as` cast leaves the field null when the caller passes a plain
            // SyncSettingsDtoAPI rather than the V2 type.
            _syncSettingsV2 = syncSettings as SyncSettingsDtoAPI_V2;

            dynamic dbLocal = Database.OpenConnection(_serviceArgs.GetConnectionString());

            // Only the first row is used; an empty table yields null.
            var lastSynchronization = dbLocal.fnx__Zenrilio.All().FirstOrDefault();

            if (lastSynchronization != null)
            {
                SyncSettingsDtoAPI oldSyncSettings = null;

                // Previous settings are rebuilt only when a license description was stored, so a
                // row without one triggers no change handlers but is still overwritten below.
                if (lastSynchronization.mt_LicenseDescription != null)
                {
                    // Null enum columns fall back to 0 before the cast, so missing values map to
                    // the enum's zero member.
                    oldSyncSettings = new SyncSettingsDtoAPI()
                    {
                        AmountOfPictures = lastSynchronization.mt_AmountOfPictures,
                        AmountOfProducts = lastSynchronization.mt_AmountOfProducts,
                        LicenseExpirationDate = lastSynchronization.mt_LicenseExpirationDate,
                        LicenseDescription = (string)lastSynchronization.mt_LicenseDescription,
                        LicenseType = (WebsiteTypeEnumAPI)(lastSynchronization.mt_LicenseType != null ? lastSynchronization.mt_LicenseType : 0),
                        WebsiteAddress = (string)lastSynchronization.mt_WebsiteAddress,
                        WebsiteAdminEmail = (string)lastSynchronization.mt_WebsiteAdminEmail,
                        WebsiteStatus = (WebsiteStatusAPI)(lastSynchronization.mt_WebsiteStatus != null ? lastSynchronization.mt_WebsiteStatus : 0),
                        WebsiteName = (string)lastSynchronization.mt_WebsiteName,
                        WebsiteType = (WebsiteTypeEnumAPI)(lastSynchronization.mt_WebsiteType != null ? lastSynchronization.mt_WebsiteType : 0),
                        LicenseStatus = (LicenseStatusAPI)(lastSynchronization.mt_LicenseStatus != null ? lastSynchronization.mt_LicenseStatus : 0),
                    };
                }

                if (oldSyncSettings != null)
                {
                    // Handlers receive the new amount first, then the old one; for example, 100
                    // stored and 150 incoming calls OnPicturesChange(150, 100). They run while the
                    // database still holds the old values.
                    if (syncSettings.AmountOfPictures != oldSyncSettings.AmountOfPictures)
                    {
                        this.OnPicturesChange(syncSettings.AmountOfPictures, oldSyncSettings.AmountOfPictures);
                    }
                    if (syncSettings.AmountOfProducts != oldSyncSettings.AmountOfProducts)
                    {
                        this.OnProductsChange(syncSettings.AmountOfProducts, oldSyncSettings.AmountOfProducts);
                    }
                }

                // Every field is overwritten, including with nulls, and enums are stored as their
                // integer values to match the casts above.
                lastSynchronization.mt_AmountOfPictures = syncSettings.AmountOfPictures;
                lastSynchronization.mt_AmountOfProducts = syncSettings.AmountOfProducts;
                lastSynchronization.mt_LicenseExpirationDate = syncSettings.LicenseExpirationDate;
                lastSynchronization.mt_LicenseDescription = syncSettings.LicenseDescription;
                lastSynchronization.mt_LicenseType = (int)syncSettings.LicenseType;
                lastSynchronization.mt_LicenseStatus = (int)syncSettings.LicenseStatus;
                lastSynchronization.mt_WebsiteAddress = syncSettings.WebsiteAddress;
                lastSynchronization.mt_WebsiteAdminEmail = syncSettings.WebsiteAdminEmail;
                lastSynchronization.mt_WebsiteStatus = (int)syncSettings.WebsiteStatus;
                lastSynchronization.mt_WebsiteName = syncSettings.WebsiteName;
                lastSynchronization.mt_WebsiteType = (int)syncSettings.WebsiteType;

                // A null LastSyncDate keeps the previously stored date.
                if (syncSettings.LastSyncDate != null)
                {
                    lastSynchronization.mt_LastSyncDate = FormatDateToSql((DateTime)syncSettings.LastSyncDate);
                }
                //WAREHOUSES
                var dbLocal1 = Database.OpenConnection(_serviceArgs.GetConnectionString());
                // All warehouses are marked inactive first, so any not in the list stay inactive;
                // a list of {2, 5} leaves only those two flagged.
                dbLocal1.fnx_MagazynSynch.UpdateAll(mt_Active: 0);
                foreach (int warehousesToUpdate in syncSettings.ActiveWarehouses)
                {
                    dbLocal1.fnx_MagazynSynch.UpdateBymt_MultiStoreId(mt_MultiStoreId: warehousesToUpdate, mt_Active: 1);
                }

                // The settings row is written only after the warehouse flags, through the second
                // connection.
                dbLocal1.fnx__Zenrilio.Update(lastSynchronization);
            }
        }
    }
}
