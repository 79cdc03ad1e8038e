/*
 * Translates a Zenrilio price level id into a slot number from 1 to 10 by finding which of ten
 * columns in the first fnx_ParametrSynch row holds it, returning -1 when nothing matches or the
 * lookup fails.
 */
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using System;
using log4net;

using Simple.Data;
using Zenrilio.SyncGT.Connector.Security;
using Zenrilio.WelnoTec.ExtensionMethods;


namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {

        public int TranslatePriceLevelZenrilioToSubiekt(int zenrilioId)
        {
            // Runs outside the try block, so anything it raises reaches the caller rather than
            // becoming -1.
            SecurityVerifier.VerifyAccess(_initializationPassed);
            int result = -1;

            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
                // Only the first row is consulted; with no rows, setting is null and the result
                // stays -1.
                var setting = db.fnx_ParametrSynch.All().FirstOrDefault();

                if (setting != null)
                {
                    // Slots are checked in order and the first hit wins, so an id stored in slots
                    // 2 and 5 yields 2; null columns never match.
                    if ((int?)setting.mt_MultiStoreId1 == zenrilioId) return 1;
                    if ((int?)setting.mt_MultiStoreId2 == zenrilioId) return 2;
                    if ((int?)setting.mt_MultiStoreId3 == zenrilioId) return 3;
                    if ((int?)setting.mt_MultiStoreId4 == zenrilioId) return 4;
                    if ((int?)setting.mt_MultiStoreId5 == zenrilioId) return 5;
                    if ((int?)setting.mt_MultiStoreId6 == zenrilioId) return 6;
                    if ((int?)setting.mt_MultiStoreId7 == zenrilioId) return 7;
                    if ((int?)setting.mt_MultiStoreId8 == zenrilioId) return 8;
                    if ((int?)setting.mt_MultiStoreId9 == zenrilioId) return 9;
                    if ((int?)setting.mt_MultiStoreId10 == zenrilioId) return 10;
                }
            }
            catch (Exception ex)
            {
                ExceptionUtilities.LogException(Log, ex, true);
                return -1;
            }

            return result;
        }
    }
}
