/*
 * Derives a synchronization task from BaseSynchroTask and hands the database and connector
 * locators and both web clients to the base constructor. It declares no members of its own, so its
 * run, sleep and error behaviour all come from the base.
 */
using System;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.Core.Infrastructure.ExtensionMethods;
using Zenrilio.Core.SyncDomain.Enums;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.WebSyncClient;
using log4net;
namespace Zenrilio.SyncCore.Common.Tasks
{
    public class RecoveryTask : BaseSynchroTask
    {
        public RecoveryTask(Func<ISyncBaseLocalDB> localDBLocator,
            Func<ISyncBaseLocalConnector> localConnectorLocator,
            ISyncHighLevelClient highClient,
            ISyncPublicClient publicClient,
            ISynchroExportService export)
            : base(localDBLocator, localConnectorLocator, highClient, publicClient)
        {
        }
    }
}
