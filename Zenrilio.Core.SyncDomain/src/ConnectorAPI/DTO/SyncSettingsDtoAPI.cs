/*
 * Shop settings passed to ISyncBaseLocalDB.SaveAndProcessSyncSettings. The parameter is typed as
 * the base class, so an implementation sees ClientTypeForNotRegisteredUser of a _V2 instance only
 * after a type test.
 */
using System;
using System.Collections.Generic;
using Zenrilio.ConnectorAPI.Enums;

namespace Zenrilio.ConnectorAPI.DTO
{
    /// <summary>
    /// Settings of the shop that the local database stores in fnx__Zenrilio (enums as ints).
    /// </summary>
    public class SyncSettingsDtoAPI
    {
        public int AmountOfProducts { get; set; }
        /// <summary>
        /// AmountOfProducts and AmountOfPictures share their names with parameters of
        /// ISyncBaseLocalDB.GetPicturesToAddUpdate.
        /// </summary>
        public int AmountOfPictures { get; set; }
        public IList<int> ActiveWarehouses { get; set; }
        public WebsiteTypeEnumAPI WebsiteType { get; set; }
        public string WebsiteName { get; set; }
        public string WebsiteAddress { get; set; }
        public string WebsiteAdminEmail { get; set; }
        /// <summary>
        /// Typed as WebsiteTypeEnumAPI, the same enum as WebsiteType.
        /// </summary>
        public WebsiteTypeEnumAPI LicenseType { get; set; }
        public LicenseStatusAPI LicenseStatus { get; set; }
        public WebsiteStatusAPI WebsiteStatus { get; set; }
        public string LicenseDescription { get; set; }
        /// <summary>
        /// Not nullable, unlike LastSyncDate.
        /// </summary>
        public DateTime LicenseExpirationDate { get; set; }
        public DateTime? LastSyncDate { get; set; }
    }

    public class SyncSettingsDtoAPI_V2 : SyncSettingsDtoAPI
    {
        public ClientTypeForNotRegisteredUserAPI ClientTypeForNotRegisteredUser { get; set; }
    }
}
