/*
 * Reads fnx_TowarSynch rows whose dimensions changed after their last synchronization and returns
 * each as a tracking entry holding a product id and a timestamp. The query runs through a
 * Simple.Data dynamic connection, and any failure yields an empty list instead of an exception.
 */
using Zenrilio.ConnectorAPI;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using log4net;
using Simple.Data;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;


namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {

        public IList<TrackingProductDtoAPI> GetChangedDimensions()
        {
            var items = new List<TrackingProductDtoAPI>();

            try
            {
                dynamic db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // Only rows in state 1 or 2 with a MultiStore id and a dimensions-change time
                // later than the last sync time qualify; excluding a null change time means the
                // value passed to LocalSqlTimeToUTC is never null.
                var rows = db.fnx_TowarSynch.FindAll((db.fnx_TowarSynch.mt_StateId == 1
                                                    || db.fnx_TowarSynch.mt_StateId == 2)
                                                    && db.fnx_TowarSynch.mt_MultiStoreId != null
                                                    && db.fnx_TowarSynch.mt_DimensionsChanged != null
                                                    && db.fnx_TowarSynch.mt_DimensionsChanged > db.fnx_TowarSynch.mt_LastSynchDate);
                foreach (var row in rows)
                {
                    TrackingProductDtoAPI trackingProduct = new TrackingProductDtoAPI();

                    trackingProduct.ZenrilioProductId = (int)row.mt_HistoryMultiStoreId;
                    trackingProduct.TimestampUTC = (DateTime)LocalSqlTimeToUTC(row.mt_DimensionsChanged);
                    items.Add(trackingProduct);
                }
            }
            catch (Exception e)
            {
                ExceptionUtilities.LogException(Log, e, true);
                // A fresh empty list discards any items already collected, so callers get every
                // qualifying row or none.
                return new List<TrackingProductDtoAPI>();
            }

            return items;
        }
    }
}
