/*
 * Adds to the partial SyncBaseLocalDB class one public field that holds a sync settings object.
 */
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using log4net;
using Simple.Data;
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq.Expressions;
using System.Management;


namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, IDisposable
    {
        /// <summary>
        /// Public and writable, so code outside the class can read or replace these settings at any
        /// time.
        /// </summary>
        public SyncSettingsDtoAPI_V2 _syncSettingsV2;
    }
}
