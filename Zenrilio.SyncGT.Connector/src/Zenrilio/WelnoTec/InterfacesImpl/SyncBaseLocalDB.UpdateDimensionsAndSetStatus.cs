/*
 * Writes product dimensions and sync-record fields to the local SQL Server database, and converts
 * server-local times to UTC. UpdateChangedDimensions maps a product id to a local id, then updates
 * height, width and depth through a parameterized ADO.NET command, capping each value with
 * RoundDimension. SaveWizardAddress and SetSynchroStatus both check access first, then read the
 * first fnx__Zenrilio row's id, reload that row by id and change one field. Each of these steps
 * opens its own Simple.Data connection.
 */
using System.Security.Authentication;
using System.Security.Permissions;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    using System;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Security.Cryptography;
    using log4net;
    using ConnectorAPI.DTO;
    using ConnectorAPI.Enums;
    using ConnectorAPI.Interfaces;
    using Simple.Data;
    using System.Management;
    using Microsoft.Win32;
    using SyncGT.Connector.Security;


    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7,
        ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2,
        ISyncBaseLocalDB, IDisposable
    {

        public void UpdateChangedDimensions(TrackingProductDtoAPI changedDimensions)
        {
            var productSubiektId = TranslateProductZenrilioToSubiekt(changedDimensions.ZenrilioProductId);
            // A product that translates to zero or a negative id is skipped, with no update and no
            // error.
            if (productSubiektId > 0)
            {
                using (var sqlConnection = new SqlConnection(_serviceArgs.GetConnectionString()))
                {
                    sqlConnection.Open();
                    var command =
                        new SqlCommand(
                            "UPDATE tw__Towar SET tw_Wysokosc = @Wysokosc, tw_Szerokosc = @Szerokosc, tw_Glebokosc = @Glebokosc WHERE tw_Id = @SubiektId",
                            sqlConnection);
                    command.Parameters.AddWithValue("@SubiektId", productSubiektId);
                    command.Parameters.AddWithValue("@Wysokosc", RoundDimension(changedDimensions.Height));
                    command.Parameters.AddWithValue("@Szerokosc", RoundDimension(changedDimensions.Width));
                    command.Parameters.AddWithValue("@Glebokosc", RoundDimension(changedDimensions.Depth));
                    command.ExecuteNonQuery();
                }
            }
        }

        private DateTime LocalSqlTimeToUTC(DateTime localTime)
        {
            using (var sqlConnection = new SqlConnection(_serviceArgs.GetConnectionString()))
            {
                sqlConnection.Open();
                var command = new SqlCommand("SELECT DATEPART(TZOFFSET , SYSDATETIMEOFFSET())",
                    sqlConnection);
                // TZOFFSET gives the server's current UTC offset in minutes. For example, 120 for
                // UTC+2 turns a local 14:00 into 12:00 UTC.
                var timeOffsetMinutes = (int?)command.ExecuteScalar();
                // A null result counts as a zero offset, so the time is returned unchanged.
                if (timeOffsetMinutes == null) timeOffsetMinutes = 0;
                var offset = new TimeSpan(0, timeOffsetMinutes.Value, 0);
                return localTime - offset;
            }
        }

        /// <summary>
        /// A null dimension becomes 0 rather than null, so the column is written as 0. Values above
        /// 999999999999.999 are clamped to it (for example, 1e13 becomes 999999999999.999), while
        /// smaller and negative values pass through unchanged.
        /// </summary>
        private decimal? RoundDimension(decimal? val)
        {
            if (val != null) return Math.Min(val.Value, 999999999999.999m);
            return 0;
        }

        public void SaveWizardAddress(string address)
        {
            // Access is checked against the initialization flag before any database work.
            SecurityVerifier.VerifyAccess(_initializationPassed);
            // Only the first row of fnx__Zenrilio is used. The cast throws if the table is empty.
            var mt_Id = (int)Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx__Zenrilio.All()
                .FirstOrDefault().mt_Id;
            var syncRecord = Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx__Zenrilio
                .FindBymt_Id(mt_Id);
            syncRecord.mt_WizardAddress = address;
            // Writes the modified record back, so the other columns keep the values just read.
            Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx__Zenrilio.Update(syncRecord);
        }

        public void SetSynchroStatus(SynchronizationStateEnumAPI state)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            var mt_Id = (int)Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx__Zenrilio.All()
                .FirstOrDefault().mt_Id;
            var syncRecord = Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx__Zenrilio
                .FindBymt_Id(mt_Id);
            // The enum is stored as its integer value, so renumbering SynchronizationStateEnumAPI
            // changes the meaning of states already stored.
            syncRecord.mt_SyncState = (int)state;
            Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx__Zenrilio.Update(syncRecord);
        }
    }
}
