/*
 * Supplies the local sync store's product variant group feature keys to delete as an empty list.
 */
using System;
using System.Collections.Generic;
using Simple.Data;
using Zenrilio.ConnectorAPI.Interfaces;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB :  ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        /// <summary>
        /// syncTime is not read, so every call gives the same result.
        /// </summary>
        public IList<int> GetProductVariantGroupFeatureKeysToDelete(DateTime syncTime)
        {
            // A fresh list per call, so a caller adding to it changes no later result.
            return new List<int>();
        }

    }
}
