using System;

using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using log4net;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6,
        ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        #region Fields
        #endregion


        #region Interface Implementation

        /// <summary>
        /// Returns true only when a dok__Dokument row carries this order id in dok_TorrorexId; any
        /// failure while opening or querying is logged and rethrown.
        /// </summary>
        public bool DocForOrderExists(int orderId)
        {
            // Verify
            SecurityVerifier.VerifyAccess(_initializationPassed);

            bool result = false;

            try
            {
                var docWithMatchingIdAndCorrectState =
                    Database.OpenConnection(_serviceArgs.GetConnectionString()).dok__Dokument.FindBydok_TorrorexId(orderId);

                // The lookup may return null, or a row whose dok_TorrorexId is null, so both are
                // checked before the cast to int.
                if (docWithMatchingIdAndCorrectState != null &&
                    docWithMatchingIdAndCorrectState.dok_TorrorexId != null &&
                    (int)docWithMatchingIdAndCorrectState.dok_TorrorexId == orderId)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionUtilities.LogException(Log, ex, true);

                // A database error is passed to the caller, so no second document is made for
                // an order whose document could not be looked up.
                throw;
            }

            return result;
        }
        #endregion
    }
}
