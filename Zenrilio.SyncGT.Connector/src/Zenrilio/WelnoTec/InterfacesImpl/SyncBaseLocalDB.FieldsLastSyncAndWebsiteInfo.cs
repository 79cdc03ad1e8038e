using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using log4net;
using Simple.Data;
using Microsoft.CSharp.RuntimeBinder;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SyncBaseLocalDB));

        //Specifies if connector was properly initialized.
        private static bool _initializationPassed = false;
        
        //Service arguments.
        private static ServiceArgsDtoAPI _serviceArgs;
        
        //Additional constants and variables.
        private static string _firstSupportedDBVersion = "1.4200";

        public DateTime? GetLastSyncDate()
        {
            //Security.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

            // Only the first row of fnx__Zenrilio is read, so the settings table is treated as
            // holding a single row; any further rows are ignored.
            var setting = db.fnx__Zenrilio.All().FirstOrDefault();
            // An empty settings table yields null rather than an exception, so callers must handle
            // a missing last sync date.
            if (setting != null)
                return setting.mt_LastSyncDate;
            else
                return null;
        }

        public void ProcessWebsiteInfo(WebsiteInfoDtoAPI websiteInfo)
        {
            //Security.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

            var setting = db.fnx__Zenrilio.All().FirstOrDefault();
            // With no settings row nothing is written and the pending order count is silently
            // dropped; no row is inserted.
            if (setting != null)
            {
                setting.mt_NewOrders = websiteInfo.NumberOfPendingOrders;

                // Update writes the whole fetched row back, not just mt_NewOrders.
                db.fnx__Zenrilio.Update(setting);
            }
        }
    }
}
