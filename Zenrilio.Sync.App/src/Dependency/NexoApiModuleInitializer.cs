/*
 * Registers the Nexo-side services in a Ninject kernel, but creates the external implementations
 * only when each is first resolved. Each of the three factory methods asks ExternalWorkflow for a
 * launch message, loads the Nexo connector assembly from the binaries directory it names and
 * builds one implementation. CreateNexoTypeWithPasswordChecking wraps that build in a loop that
 * asks for the Subiekt password again whenever the external code reports an invalid one.
 * CreateAndReturn then caches the result in a per-service field under its own lock, so later
 * resolutions get the same instance. Building the connector resolves the database object from the
 * kernel first.
 */
using AutoMapper;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.Sync.App.CustomExceptions;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.Interfaces.DbOperations;
using Zenrilio.SyncCore.Common.ServiceArguments;
using Zenrilio.SyncCore.Common.Services.Nexo;
using Zenrilio.SyncCore.Common.Services.Nexo.DbOperations;
using ZenleZa.Quaralix.ExternalLauncher;
using Ninject;
using Ninject.Activation;
using Ninject.Modules;
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Zenrilio.Sync.App.Dependency
{
    /// <summary>
    /// Ninject module which initializes all dependencies needed for Nexo API usage.
    /// </summary>
    public class NexoApiModuleInitializer : NinjectModule
    {
        #region Fields

        readonly SyncLaunchArgs _launchArguments;
        /// <summary>
        /// Called with the launch arguments whenever the password is empty or rejected; the next
        /// attempt reads SubiektUserPass from those same arguments again.
        /// </summary>
        readonly ISubiektPasswordGetter _subiektPasswordGetter;

        /// <summary>
        /// Cached instances, null until their first successful creation; each has its own lock
        /// below, so different services are created under separate locks.
        /// </summary>
        ISyncBaseLocalDB _syncBaseLocalDBImpl = null;
        ISyncBaseLocalConnector _syncBaseLocalConnectorImpl = null;
        ISferaConnectionTester _sferaConnectionTesterImpl = null;

        readonly object _syncBaseLocalDBImplLock = new object();
        readonly object _syncBaseLocalConnectorImplLock = new object();
        readonly object _sferaConnectionTesterImplLock = new object();

        #endregion

        #region Constructor

        /// <summary>
        /// <see cref="NexoApiModuleInitializer">NexoApiModuleInitializer</see> initializes a new instance of <see cref="NexoApiModuleInitializer">NexoApiModuleInitializer</see> class.
        /// </summary>
        /// <param name="launchArguments"> Synchronization's instance launch arguments</param>
        /// <param name="subiektPasswordGetter"> Gets Subiekt password</param>

        /// <exception cref="ArgumentNullException">Is thrown when any of the given arguments is null.</exception>
        public NexoApiModuleInitializer(SyncLaunchArgs launchArguments, ISubiektPasswordGetter subiektPasswordGetter)
        {
            if (null == launchArguments)
                throw new ArgumentNullException("launchArguments");

            if (null == subiektPasswordGetter)
                throw new ArgumentNullException("subiektPasswordGetter");

            this._launchArguments = launchArguments;
            this._subiektPasswordGetter = subiektPasswordGetter;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the module into the kernel.
        /// </summary>
        public override void Load()
        {
            // ToMethod defers creation to the first resolution, and the target methods cache their
            // results, so these three behave like single instances without any Ninject scope.
            this.Bind<ISyncBaseLocalDB>().ToMethod(this.GetSyncBaseLocalDB);
            this.Bind<ISyncBaseLocalConnector>().ToMethod(this.GetSyncBaseLocalConnector);
            this.Bind<ISferaConnectionTester>().ToMethod(GetSferaConnectionTester);
            // These two are bound to types under Ninject's default transient scope, so each
            // resolution builds a new object.
            this.Bind<IProductDBApi>().To<NexoProductDBApi>();
            this.Bind<IDbOperationProvider>().To<NexoDbOperationProvider>();
        }

        /// <summary>
        /// Double-checked creation: the unlocked test skips locking once the field is set, and the
        /// test inside the lock keeps a thread that waited from creating a second instance. If
        /// createFunc throws, the field stays null and the exception propagates, so the next
        /// resolution tries again.
        /// </summary>
        private TType CreateAndReturn<TType>(ref TType localField, object @lock, Func<TType> createFunc) where TType : class
        {
            if (null == localField)
            {
                lock (@lock)
                {
                    if (null == localField)
                    {
                        localField = createFunc();
                    }
                }
            }

            return localField;
        }

        private TType CreateNexoTypeWithPasswordChecking<TType>(Func<TType> createFunc) where TType: class
        {
            // canAlreadyReadFromSettings is true only on the first pass, and only while the
            // password was already present on entry; it decides the second argument given to the
            // password getter after a rejection.
            bool tryAgain = true, canAlreadyReadFromSettings = true;
            TType result = null;
            while (tryAgain)
            {
                try
                {
                    try
                    {
                        // An empty password is requested up front, before any attempt, and the
                        // flag drops so that a later rejection is not treated as one read from
                        // settings.
                        if (String.IsNullOrEmpty(this._launchArguments.SubiektUserPass))
                        {
                            canAlreadyReadFromSettings = false;
                            this._subiektPasswordGetter.GetSubiektUserPassword(this._launchArguments, false);
                        }

                        result = createFunc();
                        // Reached only when createFunc returned, which ends the loop with that
                        // result.
                        tryAgain = false;
                    }
                    catch (InvalidOperationException ex)
                    {
                        if (result is IDisposable disposable)
                        {
                            try
                            {
                                disposable.Dispose();
                                result = null;
                            }
                            catch {}
                        }

                        // The three checks are substring matches on the message, tested in this
                        // order; the first match decides which exception is thrown.
                        if (ex.Message.Contains("InvalidPassword"))
                        {
                            // This exception is caught by the outer handler below, which asks for
                            // the password and loops; the other two exceptions leave the method.
                            throw new InvalidBossPasswordException("Hasło szefa jest niepoprawne");
                        }

                        if (ex.Message.Contains("WorkstationLimitExceeded"))
                        {
                            throw new WorkstationLimitExceededException("Przekroczono limit jednocześnie uruchomionych synchronizatorów na jednym podmiocie.");
                        }

                        if (ex.Message.Contains("Invalid DB version"))
                        {
                            throw new InvalidDBVersionException("Wystąpił błąd ładowania konektora. Nieobsługiwana wersja bazy danych.");
                        }

                        // Any other InvalidOperationException reaches the code that resolved the
                        // service with its own message; nothing is cached, so a later resolution
                        // tries again.
                        throw;
                    }
                }
                catch (InvalidBossPasswordException)
                {
                    // Example: a password present on entry and rejected gives false here; if it is
                    // rejected again on the next pass, the call gives true. An empty password on
                    // entry gives false up front and true after any rejection.
                    this._subiektPasswordGetter.GetSubiektUserPassword(this._launchArguments, !canAlreadyReadFromSettings);

                    // invalid password could get read from settings, lets disable this possibility from the next loop
                    tryAgain = true;
                    canAlreadyReadFromSettings = false;
                }
                finally
                {
                    // Runs after every pass, whether it succeeded or failed, so from the second
                    // pass on the flag is always false.
                    canAlreadyReadFromSettings = false;
                }
            }

            // The loop ends only after createFunc succeeds; a non-password failure, or an
            // exception from the password getter, leaves the method before this line.
            return result;
        }
        
        /// <summary>
        /// Ninject calls this for each ISyncBaseLocalDB resolution; the context argument is not
        /// used.
        /// </summary>
        private ISyncBaseLocalDB GetSyncBaseLocalDB(IContext context)
        {
            return CreateAndReturn(ref _syncBaseLocalDBImpl, this._syncBaseLocalDBImplLock, this.CreateSyncBaseLocalDB);
        }

        private ISyncBaseLocalDB CreateSyncBaseLocalDB()
        {
            Func<ISyncBaseLocalDB> createFunc = () =>
            {
                // Each factory requests its own launch message, so the binaries directory is
                // worked out again per service rather than shared.
                LaunchMessage callingParameters = ExternalWorkflow.GetLaunchMessage("Nexo", this._launchArguments.GetConnectionString(), this._launchArguments.NexoDeploymentsDirectory);
                Assembly externalSystemAssembly = this.LoadExternalSystemAssembly(callingParameters.BinariesDirectory);
                // The V2 lookup is tried first, and the older interface only when it returns null.
                ISyncBaseLocalDB syncBaseLocalDBImpl = NinjectDependencyLoader.LoadExternalSystemInterfaceImplementation<ISyncBaseLocalDB_V2>(externalSystemAssembly);
                if (null == syncBaseLocalDBImpl)
                {
                    syncBaseLocalDBImpl = NinjectDependencyLoader.LoadExternalSystemInterfaceImplementation<ISyncBaseLocalDB>(externalSystemAssembly);
                }
                
                var dto = Mapper.Map<ServiceArgsDtoAPI>(this._launchArguments);
                // Set after Map, so the DTO reaching Initialize carries the launch message in its
                // ToFormatB form alongside the mapped launch arguments.
                dto.LaunchMessage = callingParameters.ToFormatB();
                syncBaseLocalDBImpl.Initialize(dto);
                
                return syncBaseLocalDBImpl;
            };
            return CreateNexoTypeWithPasswordChecking(createFunc);
        }

        private ISyncBaseLocalConnector GetSyncBaseLocalConnector(IContext context)
        {
            return CreateAndReturn(ref _syncBaseLocalConnectorImpl, _syncBaseLocalConnectorImplLock, this.CreateSyncBaseLocalConnector);
        }

        private ISyncBaseLocalConnector CreateSyncBaseLocalConnector()
        {
            Func<ISyncBaseLocalConnector> createFunc = () =>
            {
                LaunchMessage callingParameters = ExternalWorkflow.GetLaunchMessage("Nexo", this._launchArguments.GetConnectionString(), this._launchArguments.NexoDeploymentsDirectory);

                Assembly externalSystemAssembly = this.LoadExternalSystemAssembly(callingParameters.BinariesDirectory);
                var dto = Mapper.Map<ServiceArgsDtoAPI>(this._launchArguments);
                dto.LaunchMessage = callingParameters.ToFormatB();
                var syncBaseLocalConnectorImpl = NinjectDependencyLoader.LoadExternalSystemInterfaceImplementation<ISyncBaseLocalConnector>(externalSystemAssembly);
                // Kernel.Get returns the cached database object, creating it first if needed; that
                // nested creation runs its own password loop and takes the database lock while
                // this connector's lock is held.
                syncBaseLocalConnectorImpl.Initialize(dto, this.Kernel.Get<ISyncBaseLocalDB>(), ConfigurationManager.AppSettings["NormalKhSymbolPrefix"], String.Empty);
                
                return syncBaseLocalConnectorImpl;
            };
            return CreateNexoTypeWithPasswordChecking(createFunc);
        }

        private ISferaConnectionTester GetSferaConnectionTester(IContext context)
        {
            return CreateAndReturn(ref _sferaConnectionTesterImpl, _sferaConnectionTesterImplLock, this.CreateSferaConnectionTester);
        }

        private ISferaConnectionTester CreateSferaConnectionTester()
        {
            Func<ISferaConnectionTester> createFunc = () =>
            {
                var callingParameters = ExternalWorkflow.GetLaunchMessage("Nexo", this._launchArguments.GetConnectionString(), this._launchArguments.NexoDeploymentsDirectory);
                var externalSystemAssembly = this.LoadExternalSystemAssembly(callingParameters.BinariesDirectory);
                // The connection tester needs no DTO or Initialize call; the implementation is
                // returned as found in the assembly.
                return NinjectDependencyLoader.LoadExternalSystemInterfaceImplementation<ISferaConnectionTester>(externalSystemAssembly);
            };
            return CreateNexoTypeWithPasswordChecking(createFunc);
        }

        private Assembly LoadExternalSystemAssembly(string binariesDirectory)
        {
            // The file name is fixed; only the directory comes from the launch message.
            var targetFilePath = Path.Combine(binariesDirectory, "InsERT.Moria.Torrorex.Connector.dll");

            if (false == File.Exists(targetFilePath))
            {
                // The message is Polish user-facing text; it does not contain any text the
                // password loop matches, so it reaches the caller as it is rather than as a
                // specific exception.
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Nie można załadować zewnętrznego systemu. Plik '{0}' nie istnieje.", targetFilePath));
            }

            // Setting CodeBase makes the load use this exact file rather than the usual probing
            // paths.
            var assemblyName = new AssemblyName("InsERT.Moria.Torrorex.Connector") { CodeBase = targetFilePath };
            return Assembly.Load(assemblyName);
        }

        #endregion
    }
}
