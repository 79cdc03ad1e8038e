/*
 * Starts the sync program by running a fixed sequence of startup steps from Run and then hands
 * control to a message loop. Two named mutexes keep it to one instance per configuration: one
 * within the session and one across the user's sessions. The shared Ninject kernel gains constant
 * bindings for the database connection, credentials and application data, and then product modules
 * are loaded into it. Only after that is the application context resolved from the kernel, started
 * and run. Dispose releases the context, the connection and both mutexes.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.Threading;
using Zenrilio.Core.SyncDomain.Authorization;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.Sync.App.AutoUpdate;
using Zenrilio.Sync.App.CustomExceptions;
using Zenrilio.SyncCore.Common;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.ServiceArguments;
using Zenrilio.SyncCore.Common.WebSyncClient;
using Ninject;
using Ninject.Parameters;
using Ninject.Syntax;

namespace Zenrilio.Sync.App
{
    /// <summary>
    /// Keeps the mutexes, the connection and the context in fields so they stay alive while the
    /// program runs and can be released together in Dispose.
    /// </summary>
    public sealed class SyncApplication : ISyncApplication, IDisposable
    {
        /// <summary>
        /// Session-scoped single-instance mutex; holding the reference keeps the named handle open,
        /// so later launches in this session see it as taken.
        /// </summary>
        private Mutex _localMutex;
        /// <summary>
        /// Machine-wide mutex, keyed by user and configuration, that blocks a second instance
        /// started from another session of the same user.
        /// </summary>
        private Mutex _globalMutex;
        private SqlConnection _applicationConnection;
        private ZenrilioSyncApplicationContext _zenrilioSyncApplicationContext;
        private ZenrilioCredentials _zenrilioCredentials;
        private IApplicationData _applicationData;

        private readonly IApplication _application;
        private readonly IPodmiotSpecificMessages _podmiotSpecificMessages;
        private readonly IKernelLoader _kernelLoader;
        private readonly IUpdateChecker _updateChecker;
        private readonly ISyncAppUpdater _syncAppUpdater;
        private readonly ISyncApplicationVersion _syncApplicationVersion;
        private readonly IDatabaseConnectionCreator _databaseConnectionCreator;
        private readonly IZenrilioCredentialsCreator _zenrilioCredentialsCreator;
        /// <summary>
        /// Shared container that Run keeps adding bindings to; the context later resolved from it
        /// depends on those bindings being present.
        /// </summary>
        private readonly IKernel _kernel;
        
        private readonly SyncLaunchArgs _syncLaunchArgs;
        /// <summary>
        /// Flags that decide which window message a duplicate launch forwards to the running
        /// instance before it stops.
        /// </summary>
        private readonly SyncLaunchCommands _syncLaunchCommands;

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof (SyncApplication));

        private bool _disposed;

        /// <summary>
        /// Only validates and stores its arguments, failing with ArgumentNullException that names
        /// the first null one; all side effects wait for Run.
        /// </summary>
        public SyncApplication(
            IApplication application,
            IPodmiotSpecificMessages podmiotSpecificMessages,
            IKernelLoader kernelLoader,
            IUpdateChecker updateChecker,
            ISyncAppUpdater syncAppUpdater,
            ISyncApplicationVersion syncApplicationVersion,
            IDatabaseConnectionCreator databaseConnectionCreator,
            IZenrilioCredentialsCreator zenrilioCredentialsCreator,
            IKernel kernel,
            SyncLaunchArgs syncLaunchArgs,
            SyncLaunchCommands syncLaunchCommands)
        {
            if (application == null) throw new ArgumentNullException("application");
            if (podmiotSpecificMessages == null) throw new ArgumentNullException("podmiotSpecificMessages");
            if (kernelLoader == null) throw new ArgumentNullException("kernelLoader");
            if (updateChecker == null) throw new ArgumentNullException("updateChecker");
            if (syncAppUpdater == null) throw new ArgumentNullException("syncAppUpdater");
            if (syncApplicationVersion == null) throw new ArgumentNullException("syncApplicationVersion");
            if (databaseConnectionCreator == null) throw new ArgumentNullException("databaseConnectionCreator");
            if (zenrilioCredentialsCreator == null) throw new ArgumentNullException("zenrilioCredentialsCreator");
            if (kernel == null) throw new ArgumentNullException("kernel");
            if (syncLaunchArgs == null) throw new ArgumentNullException("syncLaunchArgs");
            if (syncLaunchCommands == null) throw new ArgumentNullException("syncLaunchCommands");

            _application = application;
            _podmiotSpecificMessages = podmiotSpecificMessages;
            _kernelLoader = kernelLoader;
            _updateChecker = updateChecker;
            _syncAppUpdater = syncAppUpdater;
            _syncApplicationVersion = syncApplicationVersion;
            _databaseConnectionCreator = databaseConnectionCreator;
            _zenrilioCredentialsCreator = zenrilioCredentialsCreator;
            _kernel = kernel;
            _syncLaunchArgs = syncLaunchArgs;
            _syncLaunchCommands = syncLaunchCommands;
        }

        /// <summary>
        /// The order matters: the instance checks throw before any UI, database or container work
        /// is done, and each binding is added before RunSyncApplication resolves the context, so
        /// the container can supply those values to it.
        /// </summary>
        public void Run()
        {
            Log.Warn("Start synchronizatora");
            _podmiotSpecificMessages.RegisterMessages(_syncLaunchArgs.ConfigName);
            CheckIfIamTheOnlyInstance();
            SetUIProperties();
            CheckForUpdates();
            CreateDatabaseConnection();
            LoadProductModules();
            CreateZenrilioCredentials();
            CreateApplicationData();
            RunSyncApplication();
        }

        /// <summary>
        /// The session check runs first, so a duplicate launch in the same session can forward its
        /// command; the global check is reached only when the session name was free, which is how
        /// it catches instances in other sessions.
        /// </summary>
        private void CheckIfIamTheOnlyInstance()
        {
            CheckIfIsFirstInstanceInThisSession();
            CheckIfIsFirstInstanceOnMachineForUser();
        }

        private void SetUIProperties()
        {
            _application.EnableVisualStyles();
            _application.SetCompatibleTextRenderingDefault(false);
        }

        private void CheckForUpdates()
        {
            Log.Info("Sprawdzanie dostępności aktualizacji");
            // The current version is passed so the checker can report whether a newer one exists.
            UpdateInfoDto updateInfo = _updateChecker.CheckForUpdate(_syncApplicationVersion.Version);
            if (updateInfo.IsUpdateAvailable)
            {
                Log.InfoFormat(
                    CultureInfo.InvariantCulture,
                    "Dostępna aktualizacja do wersji {0}. Inicjowanie procesu aktualizacji.",
                    updateInfo.Version.ToString());
                // new Uri throws if DownloadUrl is null or not an absolute URI, which aborts Run
                // at this point.
                _syncAppUpdater.Update(new Uri(updateInfo.DownloadUrl), null);
                return;
            }
            Log.Info("Brak dostępnych aktualizacji");
        }

        private void CreateDatabaseConnection()
        {
            _applicationConnection = _databaseConnectionCreator.CreateConnection(_syncLaunchArgs);
            // ToConstant makes every request for SqlConnection get this same instance; because
            // this class created it, Dispose here closes it.
            _kernel.Bind<SqlConnection>().ToConstant(_applicationConnection);
        }

        private void LoadProductModules()
        {
            // Runs after the connection is bound, so anything the modules resolve during loading
            // can already get it.
            _kernelLoader.LoadProductModules(_kernel);
        }

        private void CreateZenrilioCredentials()
        {
            _zenrilioCredentials = _zenrilioCredentialsCreator.CreateCredentials();
            _kernel.Bind<ZenrilioCredentials>().ToConstant(_zenrilioCredentials);
        }

        private void CreateApplicationData()
        {
            _applicationData = new ApplicationData(_syncLaunchArgs, _zenrilioCredentials);
            _kernel.Bind<IApplicationData>().ToConstant(_applicationData);
        }

        private void RunSyncApplication()
        {
            // Singleton scope means every later Get for the context within this kernel returns the
            // instance started and run below.
            _kernel.Bind<ZenrilioSyncApplicationContext>().ToSelf().InSingletonScope();
            _zenrilioSyncApplicationContext = _kernel.Get<ZenrilioSyncApplicationContext>();
            try
            {
                _zenrilioSyncApplicationContext.OnStart();
            }
            catch (Exception ex)
            {
                // Wraps any startup failure with the original as inner exception and marks it as
                // always shown to the user.
                throw new SyncAppException(string.Format(CultureInfo.InvariantCulture, "Wystąpił błąd podczas rozpoczynania synchronizacji: {0}", ex.Message), ShowErrorInfoToUser.Always, ex);
            }
            
            // The filter is registered before the loop starts, so it is in place for the loop's
            // first messages.
            _application.AddMessageFilter(_kernel.Get<IZenrilioSyncApplicationNotifications>());
            _application.Run(_zenrilioSyncApplicationContext);
        }

        private void CheckIfIsFirstInstanceInThisSession()
        {
            bool createdNew;
            // The configuration name is the last segment, so different configurations get
            // different names and can run side by side in one session.
            string name = string.Format(CultureInfo.InvariantCulture, "TorrorexSync.LocalMutex.{0}", _syncLaunchArgs.ConfigName);
            // Taking ownership at creation means a false createdNew proves another process already holds
            // this name. Without a "Global\" prefix the name lives in the current session, so the
            // check is per configuration and per session.
            _localMutex = new Mutex(true, name, out createdNew);
            if (!createdNew)
            {
                string msg = string.Format(CultureInfo.InvariantCulture, "Nie uzyskano dostępu do {0}", name);
                Log.Info(msg);
                // Only the first set flag, in this order, is forwarded; if none are set, nothing
                // is sent and the launch just stops.
                if (_syncLaunchCommands.SendWizardUpgradeData)
                {
                    ZenrilioSyncApplicationContext.NotifyOtherInstances(WindowMessages.SendWizardUpgradeData);
                }
                else if (_syncLaunchCommands.Delete)
                {
                    ZenrilioSyncApplicationContext.NotifyOtherInstances(WindowMessages.Delete);
                }
                else if (_syncLaunchCommands.AttachToExistingWebsite)
                {
                    ZenrilioSyncApplicationContext.NotifyOtherInstances(WindowMessages.AttachToExistingWebsite);
                }
                // Never shown to the user, because a duplicate launch in the same session is an
                // expected case rather than an error.
                throw new CannotAccessMutexException(msg, ShowErrorInfoToUser.Never);
            }
            Log.InfoFormat(CultureInfo.InvariantCulture, "Uzyskano dostęp do {0}", name);
        }

        private void CheckIfIsFirstInstanceOnMachineForUser()
        {
            bool createdNew;
            // The Global\ prefix makes the name visible across all sessions; with domain D, user U
            // and configuration C the name ends in GlobalMutex.D.U.C, so other users or
            // configurations are not blocked.
            string name = string.Format(CultureInfo.InvariantCulture, @"Global\TorrorexSync.GlobalMutex.{0}.{1}.{2}", Environment.UserDomainName, Environment.UserName, _syncLaunchArgs.ConfigName);
            _globalMutex = new Mutex(true, name, out createdNew);
            if (!createdNew)
            {
                // No command is forwarded here, since the running instance is in another session;
                // the user is always told why.
                throw new CannotAccessMutexException("Program jest już uruchomiony w innej sesji (terminalowej bądź lokalnej) bieżącego użytkownika.", ShowErrorInfoToUser.Always);
            }
            Log.InfoFormat(CultureInfo.InvariantCulture, "Uzyskano dostęp do {0}", name);
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to call the finalizer, since the object's resources are
            // already released.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sets _disposed first so repeated calls do nothing. Managed objects are touched only when
        /// disposing is true, because during finalization they may already have been finalized.
        /// Each field is nulled after disposal.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
                if (disposing)
                {
                    if (_zenrilioSyncApplicationContext != null)
                    {
                        _zenrilioSyncApplicationContext.Dispose();
                        _zenrilioSyncApplicationContext = null;
                    }
                    if (_applicationConnection != null)
                    {
                        _applicationConnection.Dispose();
                        _applicationConnection = null;
                    }
                    if (_globalMutex != null)
                    {
                        _globalMutex.Dispose();
                        _globalMutex = null;
                    }
                    if (_localMutex != null)
                    {
                        _localMutex.Dispose();
                        _localMutex = null;
                    }
                }
            }
        }

        /// <summary>
        /// Reached only if Dispose was never called; with false it only marks the object disposed.
        /// </summary>
        ~SyncApplication()
        {
            Dispose(false);
        }
    }
}
