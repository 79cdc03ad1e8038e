/*
 * A settings bag with no logic. Each property keeps its language default until assigned, so a
 * fresh instance reports zero counts and null strings.
 */
using System;
using System.Collections.Generic;
using Zenrilio.Core.SyncDomain.Enums;

namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// WebsiteType and LicenseType share WebsiteTypeEnum, so a licence is described by the same
    /// site kinds as the site itself.
    /// </summary>
    public class SyncSettingsDto
    {
        public int SynchronizationIdleTime { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null rather than empty until assigned.
        /// </summary>
        public IList<int> ActiveWarehouses { get; set; }
        public int AmountOfProducts { get; set; }
        public int AmountOfPictures { get; set; }
        public WebsiteTypeEnum WebsiteType { get; set; }
        public string WebsiteName { get; set; }
        public string WebsiteAddress { get; set; }
        public string WebsiteAdminEmail { get; set; }
        public WebsiteTypeEnum LicenseType { get; set; }
        /// <summary>
        /// Unset reads as NotExists; WebsiteStatus likewise defaults to NotExists.
        /// </summary>
        public LicenseStatus LicenseStatus { get; set; }
        public WebsiteStatus WebsiteStatus { get; set; }
        public string LicenseDescription { get; set; }
        /// <summary>
        /// Both dates are non-nullable, so an unset value is DateTime.MinValue rather than null.
        /// </summary>
        public DateTime LicenseExpirationDate { get; set; }
        public DateTime LastSyncDate { get; set; }
        public ClientTypeForNotRegisteredUser ClientTypeForNotRegisteredUser { get; set; }
    }
}
