#region Using

using System;
using System.Collections.Generic;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncGT.Connector.Security;

#endregion

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    /// <summary>
    ///     Main data synchronization class
    /// </summary>
    public partial class SyncBaseLocalDB :
        ISyncBaseLocalDB,
        ISyncBaseLocalDB_V2,
        ISyncBaseLocalDB_V3,
        ISyncBaseLocalDB_V4,
        ISyncBaseLocalDB_V5,
        ISyncBaseLocalDB_V6,
        ISyncBaseLocalDB_V7,
        ISyncBaseLocalDB_V8,
        ISyncBaseLocalDB_V9,
        IDisposable
    {
        #region Public methods

        /// <summary>
        ///     Get CustomFields IDs to remove
        /// </summary>
        /// <param name="syncTime">Updated since</param>
        /// <returns>List of Custom fields IDs</returns>
        public IList<int> GetCustomFieldsToDelete(DateTime syncTime)
        {
            // Access is checked before anything else, so a call made before initialization fails
            // here rather than returning a result that looks valid.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // The list is always empty, whatever syncTime is, so callers never see any custom
            // field as removed.
            return new List<int>();
        }

    }
        #endregion

}
