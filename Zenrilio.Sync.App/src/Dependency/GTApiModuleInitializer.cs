/*
 * Registers the GT-side services in a Ninject kernel. It finds the connector's install directory
 * through Windows Installer, loads the connector assembly from there and creates its
 * implementations at once, inside Load. The local database object is looked up by its V2 interface
 * first and by the older one as a fallback. It is initialized from the launch arguments mapped to
 * a DTO and then handed to the local connector's initialization, so the database must be ready
 * first. The ready instances are bound as constants, while the product and database-operation
 * services are bound to GT types.
 */
using AutoMapper;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.Interfaces.DbOperations;
using Zenrilio.SyncCore.Common.ServiceArguments;
using Zenrilio.SyncCore.Common.Services.GT;
using Zenrilio.SyncCore.Common.Services.GT.DbOperations;
using Ninject.Modules;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;

namespace Zenrilio.Sync.App.Dependency
{
    /// <summary>
    /// Ninject module which initializes all dependencies needed for GT API usage.
    /// </summary>
    public class GTApiModuleInitializer : NinjectModule
    {
        #region Fields

        /// <summary>
        /// Used only in Load, where it is mapped into the DTO that initializes the external
        /// implementations.
        /// </summary>
        readonly Zenrilio.SyncCore.Common.ServiceArguments.SyncLaunchArgs _launchArguments;

        #endregion

        #region Constructor

        /// <summary>
        /// <see cref="GTApiModuleInitializer">GTApiModuleInitializer</see> initializes a new instance of <see cref="GTApiModuleInitializer">GTApiModuleInitializer</see> class.
        /// </summary>
        /// <param name="launchArguments"> Synchronization's instance launch arguments</param>
        /// <exception cref="ArgumentNullException">Is thrown when any of the given arguments is null.</exception>
        public GTApiModuleInitializer(SyncLaunchArgs launchArguments)
        {
            if (null == launchArguments)
                throw new ArgumentNullException("launchArguments");

            this._launchArguments = launchArguments;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the module into the kernel.
        /// </summary>
        public override void Load()
        {
            // All three lookups below read from this one assembly, and loading happens here rather
            // than at first resolution, so a missing connector DLL makes Load itself throw.
            Assembly externalSystemAssembly = LoadExternalSystemAssembly();
            
            // ISyncBaseLocalDB can be one of two interface version now
            ISyncBaseLocalDB syncBaseLocalDBImpl = NinjectDependencyLoader.LoadExternalSystemInterfaceImplementation<ISyncBaseLocalDB_V2>(externalSystemAssembly);
            if (null == syncBaseLocalDBImpl)
            {
                syncBaseLocalDBImpl = NinjectDependencyLoader.LoadExternalSystemInterfaceImplementation<ISyncBaseLocalDB>(externalSystemAssembly);
            }
            var syncBaseLocalConnectorImpl = NinjectDependencyLoader.LoadExternalSystemInterfaceImplementation<ISyncBaseLocalConnector>(externalSystemAssembly);
            var sferaConnectionTesterImpl = NinjectDependencyLoader.LoadExternalSystemInterfaceImplementation<ISferaConnectionTester>(externalSystemAssembly);

            // AutoMapper's static Mapper needs a SyncLaunchArgs-to-ServiceArgsDtoAPI map
            // configured before Load runs; the same DTO feeds both Initialize calls.
            var dto = Mapper.Map<ServiceArgsDtoAPI>(this._launchArguments);
            syncBaseLocalDBImpl.Initialize(dto);

            // If the NormalKhSymbolPrefix app setting is absent, ConfigurationManager yields null,
            // and that null is passed on unchanged.
            syncBaseLocalConnectorImpl.Initialize(dto, syncBaseLocalDBImpl, ConfigurationManager.AppSettings["NormalKhSymbolPrefix"], String.Empty);

            // ToConstant makes every resolution of these three interfaces return the same
            // instances created above.
            this.Bind<ISyncBaseLocalDB>().ToConstant(syncBaseLocalDBImpl);
            this.Bind<ISyncBaseLocalConnector>().ToConstant(syncBaseLocalConnectorImpl);
            this.Bind<ISferaConnectionTester>().ToConstant(sferaConnectionTesterImpl);
            this.Bind<IProductDBApi>().To<GTProductDBApi>();
            this.Bind<IDbOperationProvider>().To<GTDbOperationProvider>();
        }

        private static Assembly LoadExternalSystemAssembly()
        {
            string pathToDir = GetGTLocation();

            var assemblyName = new AssemblyName
            {
                CodeBase = pathToDir + "\\Zenrilio.SyncGT.Connector.dll"
            };

            return Assembly.Load(assemblyName);
        }

        private static string GetGTLocation()
        {
            // A capacity of 39 fits a braced GUID string of 38 characters plus the terminating
            // null that Windows Installer writes.
            var sb = new StringBuilder(39);
            // The same GUID is used here as the component whose owning product code is looked up,
            // and again below as the component whose path is requested.
            NativeMethods.MsiGetProductCode("{5A15D512-011B-451E-BBC4-0EE4EFE9AF0C}", sb);

            long pathLength = 2048;
            var sbFilepath = new StringBuilder((int)pathLength);
            const int installStateLocal = 3;
            // Any install state other than local (3) yields an empty string, so the assembly path
            // becomes only a leading backslash and the DLL file name.
            if (installStateLocal !=
                NativeMethods.MsiGetComponentPath(sb.ToString(), "{5A15D512-011B-451E-BBC4-0EE4EFE9AF0C}",
                    sbFilepath, ref pathLength))
                return "";
            var path = sbFilepath.ToString();
            // The component path names a file; the connector DLL is expected in that file's
            // directory.
            return Path.GetDirectoryName(path);
        }
        #endregion
    }
}
