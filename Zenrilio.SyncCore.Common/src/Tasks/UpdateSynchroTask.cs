/*
 * Defines a synchronization task type with no behaviour of its own: its constructor takes the
 * local database and connector locators plus the high-level and public clients and hands them to
 * BaseSynchroTask.
 */
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncCore.Common.WebSyncClient;
using log4net;
using System;
using Zenrilio.SyncCore.Common.Exceptions;
using AutoMapper;
using Zenrilio.SyncCore.Common.Interfaces;
namespace Zenrilio.SyncCore.Common.Tasks
{
    public class UpdateSynchroTask : BaseSynchroTask
    {
        public UpdateSynchroTask(
            Func<ISyncBaseLocalDB> localDBLocator,
            Func<ISyncBaseLocalConnector> localConnectorLocator,
            ISyncHighLevelClient highClient,
            ISyncPublicClient publicClient,
            ISynchroExportService export) :
            base(localDBLocator,localConnectorLocator, highClient, publicClient)
        {

        }
    }
}
