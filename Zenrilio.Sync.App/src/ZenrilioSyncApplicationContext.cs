/*
 * Runs the synchronizer from the tray. The constructor builds the status window and the tray menu;
 * OnStart subscribes to the notification events, prepares the database, performs at most one
 * launch command and starts the loop. StartSynchronization runs Synchronize on a long-running task
 * that waits for the database lock, synchronizes under it and releases it; OnSynchronizationEnded
 * then runs on the UI thread, resets the state and turns the way the task ended into a message or
 * a follow-up action. A null _synchronizationTask means no run is active.
 */
namespace Zenrilio.Sync.App
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using log4net;

    using Zenrilio.Core.Infrastructure.ExtensionMethods;
    using Zenrilio.Core.SyncDomain.Enums;
    using Zenrilio.Sync.App.AdminAuthorization;
    using Zenrilio.Sync.App.AutoUpdate;
    using Zenrilio.Sync.App.CustomExceptions;
    using Zenrilio.Sync.App.Locking;
    using Zenrilio.Sync.App.Properties;
    using Zenrilio.SyncCore.Common.Exceptions;
    using Zenrilio.SyncCore.Common.Interfaces;
    using Zenrilio.SyncCore.Common.ServiceArguments;
    using Zenrilio.SyncCore.Common.Services;
    using Zenrilio.SyncCore.Common.WebSyncClient;

    /// <summary>
    /// The running synchronizer: tray icon with its menu, the status window, the launch commands and the
    /// window messages, and the synchronization loop on a background task behind the workstation lock.
    /// </summary>
    public sealed class ZenrilioSyncApplicationContext : ApplicationContext
    {
        /// <summary>
        /// Name of the database lock resource; every copy must use the same name for the lock to
        /// keep other workstations out.
        /// </summary>
        private const string SyncLockResourceId = "SynchronizatorTorrorex";

        private static readonly ILog Log = LogManager.GetLogger(typeof(ZenrilioSyncApplicationContext));
        /// <summary>
        /// Pause between lock attempts in Synchronize; cancelling the token ends the pause early.
        /// </summary>
        private static readonly TimeSpan LockRetryInterval = TimeSpan.FromMinutes(1);

        private readonly ISynchronizationService _synchronizationService;
        private readonly IZenrilioSyncApplicationNotifications _notifications;
        private readonly ISqlLockManager _sqlLockManager;
        private readonly ISyncAppUpdater _syncAppUpdater;
        private readonly IUpdateChecker _updateChecker;
        private readonly ISyncApplicationVersion _syncApplicationVersion;
        private readonly IProductDBApi _productDBApi;
        private readonly IApplicationData _applicationData;
        private readonly ISyncAppSettingsService _syncAppSettingsService;
        private readonly SyncLaunchCommands _syncLaunchCommands;

        private readonly NotifyIcon _notifyIcon;
        private readonly SynchronizatorForm _synchronizatorForm;
        private readonly ToolStripItem _startSyncMenuItem;
        private readonly ToolStripItem _stopSyncMenuItem;
        private readonly ToolStripItem _restartSyncMenuItem;

        /// <summary>
        /// Created anew for each run in StartSynchronization; StopSynchronization cancels the
        /// latest one.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Non-null from StartSynchronization until OnSynchronizationEnded clears it.
        /// </summary>
        private Task _synchronizationTask;
        /// <summary>
        /// Set by TryAcquireApplicationLock on the background task and released in the finally of
        /// Synchronize, or by Dispose if it is still held then.
        /// </summary>
        private SqlApplicationLock _applicationLock;
        /// <summary>
        /// Set by RestartSynchronization so that the cancelled run starts again in
        /// OnSynchronizationEnded instead of staying stopped.
        /// </summary>
        private bool _restartRequested;
        private bool _disposed;

        public ZenrilioSyncApplicationContext(
            ISynchronizationService synchronizationService,
            IZenrilioSyncApplicationNotifications notifications,
            ISqlLockManager sqlLockManager,
            ISyncAppUpdater syncAppUpdater,
            IUpdateChecker updateChecker,
            ISyncApplicationVersion syncApplicationVersion,
            IProductDBApi productDBApi,
            IApplicationData applicationData,
            ISyncAppSettingsService syncAppSettingsService,
            SyncLaunchCommands syncLaunchCommands)
        {
            if (synchronizationService == null) throw new ArgumentNullException(nameof(synchronizationService));
            if (notifications == null) throw new ArgumentNullException(nameof(notifications));
            if (sqlLockManager == null) throw new ArgumentNullException(nameof(sqlLockManager));
            if (syncAppUpdater == null) throw new ArgumentNullException(nameof(syncAppUpdater));
            if (updateChecker == null) throw new ArgumentNullException(nameof(updateChecker));
            if (syncApplicationVersion == null) throw new ArgumentNullException(nameof(syncApplicationVersion));
            if (productDBApi == null) throw new ArgumentNullException(nameof(productDBApi));
            if (applicationData == null) throw new ArgumentNullException(nameof(applicationData));
            if (syncAppSettingsService == null) throw new ArgumentNullException(nameof(syncAppSettingsService));
            if (syncLaunchCommands == null) throw new ArgumentNullException(nameof(syncLaunchCommands));

            _synchronizationService = synchronizationService;
            _notifications = notifications;
            _sqlLockManager = sqlLockManager;
            _syncAppUpdater = syncAppUpdater;
            _updateChecker = updateChecker;
            _syncApplicationVersion = syncApplicationVersion;
            _productDBApi = productDBApi;
            _applicationData = applicationData;
            _syncAppSettingsService = syncAppSettingsService;
            _syncLaunchCommands = syncLaunchCommands;

            SyncLaunchArgs launchArgs = applicationData.LaunchArguments;
            _synchronizatorForm = new SynchronizatorForm(launchArgs.ConfigName);

            var menu = new ContextMenuStrip();
            // Disabled caption line naming what is synchronized: PodmiotName, or InitialCatalog
            // when PodmiotName is null.
            menu.Items.Add(string.Format(CultureInfo.CurrentCulture, Resources.ZenrilioSyncApplicationContext_NotifyIconContextMenu_SynchronizationForFormat, launchArgs.PodmiotName ?? launchArgs.InitialCatalog)).Enabled = false;
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(Resources.ZenrilioSyncApplicationContext_NotifyIconContextMenu_Show, null, (sender, e) => _synchronizatorForm.Restore());
            // The start, stop and restart items are kept in fields so
            // SetMenuForRunningSynchronization can enable and disable them as a run begins and
            // ends.
            _startSyncMenuItem = menu.Items.Add(Resources.ZenrilioSyncApplicationContext_NotifyIconContextMenu_StartSync, null, (sender, e) => StartSynchronization());
            _stopSyncMenuItem = menu.Items.Add(Resources.ZenrilioSyncApplicationContext_NotifyIconContextMenu_StopSync, null, (sender, e) => StopSynchronization());
            _restartSyncMenuItem = menu.Items.Add(Resources.ZenrilioSyncApplicationContext_NotifyIconContextMenu_RestartSync, null, (sender, e) => RestartSynchronization());
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(Resources.ZenrilioSyncApplicationContext_NotifyIconContextMenu_CloseApp, null, (sender, e) => CloseApplication());

            _notifyIcon = new NotifyIcon { Icon = Resources.ZenrilioSyncAppIcon, ContextMenuStrip = menu, Visible = true };
            _notifyIcon.DoubleClick += (sender, e) => _synchronizatorForm.Restore();
            // SetStatus posts to the window with BeginInvoke, so the form's handle must already
            // exist here; SynchronizatorForm creates it in its constructor.
            SetStatus(ApplicationStatus.Stopped);
        }

        public ApplicationStatus Status { get; private set; }

        /// <summary>
        /// Broadcasts a registered window message to the other running copies.
        /// </summary>
        public static void NotifyOtherInstances(uint message)
        {
            // Posted to HWND_BROADCAST, the message reaches every top-level window without waiting
            // for any of them.
            NativeMethods.PostMessage(NativeMethods.HWND_BROADCAST, message, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Prepares the database on the first run, carries out the launch command and starts the
        /// synchronization. What it throws ends the start.
        /// </summary>
        public void OnStart()
        {
            // Each notification event maps to one action of this class; SendWizardUpgradeData
            // always sends upgrade data, while the launch command may choose either kind.
            _notifications.NeedUpdate += (sender, e) => Update();
            _notifications.Close += (sender, e) => CloseApplication();
            _notifications.Delete += (sender, e) => DeleteWebsite();
            _notifications.AttachToExistingWebsite += (sender, e) => AttachToExistingWebsite();
            _notifications.SendWizardUpgradeData += (sender, e) => SendWizardData(true);
            _synchronizationService.RegisterProgressChangedHandler((sender, e) => _synchronizatorForm.SetProgress(e));

            // A false result stops the start with an exception naming the database, before any
            // command or synchronization runs.
            if (!_synchronizationService.PrepareFirstRun())
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.ZenrilioSyncApplicationContext_CannotPrepareDatabaseForTheFirstTorrorexRunFormat, _applicationData.LaunchArguments.InitialCatalog));
            }

            // Only one command runs, in this order of priority: wizard data (upgrade when that
            // flag is set), attaching to an existing website, deleting the website. Example: with
            // both SendWizardData and Delete set, only the wizard data is sent and the website is
            // kept.
            if (_syncLaunchCommands.SendWizardData || _syncLaunchCommands.SendWizardUpgradeData)
            {
                SendWizardData(_syncLaunchCommands.SendWizardUpgradeData);
            }
            else if (_syncLaunchCommands.AttachToExistingWebsite)
            {
                AttachToExistingWebsite();
            }
            else if (_syncLaunchCommands.Delete && DeleteWebsite())
            {
                // Only a successful delete skips starting the loop, because the application is
                // closing; a refused or failed delete falls through and synchronization starts as
                // usual.
                return;
            }

            StartSynchronization();
        }

        public void StartSynchronization()
        {
            // A second call while a run is active does nothing, so repeated menu clicks cannot
            // start two loops.
            if (_synchronizationTask != null)
            {
                return;
            }

            _cancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = _cancellationTokenSource.Token;
            // The connection string is read here and captured by the lambda, so the task does not
            // read the launch arguments itself.
            string connectionString = _applicationData.LaunchArguments.GetConnectionString();
            SetMenuForRunningSynchronization(true);
            // LongRunning asks for a dedicated thread, since the loop can block for minutes on the
            // lock wait; passing the token means a cancel before the task starts marks it
            // cancelled without running Synchronize.
            _synchronizationTask = Task.Factory.StartNew(() => Synchronize(token, connectionString), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            // The continuation runs however the task ends, on the UI thread through the calling
            // thread's synchronization context, which StartSynchronization therefore needs when it
            // is called.
            _synchronizationTask.ContinueWith(OnSynchronizationEnded, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void StopSynchronization()
        {
            if (_cancellationTokenSource != null)
            {
                // The token ends the lock wait at once, but a running synchronization stops only
                // as far as RunStandardSynchronization honours the token.
                _cancellationTokenSource.Cancel();
            }
        }

        public void RestartSynchronization()
        {
            // With no active run a restart is a plain start; otherwise the flag makes
            // OnSynchronizationEnded start again once the cancelled task has finished, so two runs
            // never overlap.
            if (_synchronizationTask == null)
            {
                StartSynchronization();
                return;
            }

            _restartRequested = true;
            StopSynchronization();
        }

        /// <summary>
        /// Ends the message loop. Posted, so it also works before the loop has started.
        /// </summary>
        public void CloseApplication()
        {
            StopSynchronization();
            // ExitThread ends the message loop without waiting for the cancelled task to finish.
            _synchronizatorForm.BeginInvoke(new Action(ExitThread));
        }

        private void Synchronize(CancellationToken token, string connectionString)
        {
            SetStatus(ApplicationStatus.Locking);
            while (!TryAcquireApplicationLock())
            {
                SetStatus(ApplicationStatus.Waiting);
                // Example: while another workstation holds the lock, the loop tries once a minute;
                // WaitOne returns early on cancel, and the next line then ends the task as
                // cancelled without any lock held.
                token.WaitHandle.WaitOne(LockRetryInterval);
                token.ThrowIfCancellationRequested();
                SetStatus(ApplicationStatus.Locking);
            }

            // The try starts only after the lock is held, so the finally never releases a lock
            // that was not taken.
            try
            {
                SetStatus(ApplicationStatus.Synchronizing);
                Notify(string.Format(CultureInfo.CurrentCulture, Resources.ZenrilioSyncApplicationContext_SyncHasBeenStartedFormat, DateTime.Now), ToolTipIcon.Info);
                // The desktop program version is read through the connection string at the start
                // of each run and passed to the synchronization.
                _synchronizationService.RunStandardSynchronization(token, _productDBApi.GetDesktopApplicationVersion(connectionString));
            }
            finally
            {
                _applicationLock.Release();
                // Clearing the field tells Dispose there is no lock left to release.
                _applicationLock = null;
            }
        }

        /// <summary>
        /// The lock is taken on the shared connection for its session, so one workstation synchronizes a
        /// database at a time.
        /// </summary>
        private bool TryAcquireApplicationLock()
        {
            try
            {
                // On success the lock comes back through the out parameter into _applicationLock;
                // a false return and a lock held elsewhere, reported as
                // AppLockNotAcquiredException, both lead to another wait.
                return _sqlLockManager.TryAcquireLock(SyncLockResourceId, out _applicationLock);
            }
            catch (AppLockNotAcquiredException e)
            {
                Log.Info(e.Message);
                // The warning balloon appears only while not yet Waiting, so during a long wait it
                // is not repeated every minute; later attempts only log.
                if (Status != ApplicationStatus.Waiting)
                {
                    Notify(Resources.ZenrilioSyncApplicationContext_SyncHasAlreadyBeenRunOnAnotherWorkstation, ToolTipIcon.Warning);
                }

                return false;
            }
        }

        private void OnSynchronizationEnded(Task task)
        {
            // Clearing the task first lets StartSynchronization below, and later menu clicks,
            // begin a new run.
            _synchronizationTask = null;
            SetStatus(ApplicationStatus.Stopped);
            SetMenuForRunningSynchronization(false);
            Notify(string.Format(CultureInfo.CurrentCulture, Resources.ZenrilioSyncApplicationContext_SyncHasBeenStoppedFormat, DateTime.Now), ToolTipIcon.Info);

            // GetBaseException unwraps the task's AggregateException to the exception that ended
            // the task, so the checks below see its own type.
            Exception exception = task.Exception == null ? null : task.Exception.GetBaseException();
            // A user stop and a cancel during the lock wait both end here without a message box,
            // unless a restart was asked for.
            if (task.IsCanceled || exception is OperationCanceledException)
            {
                if (_restartRequested)
                {
                    _restartRequested = false;
                    StartSynchronization();
                }

                return;
            }

            if (exception != null)
            {
                // Every other failure is logged first, whichever message branch follows.
                Log.LogException(exception, _syncAppSettingsService.ExtendedLogging);
            }

            var forbidden = exception as SyncApiForbiddenException;
            // A deleted website, reported either as its own exception or as a 403 with that
            // subcode, clears local data and closes the application even if clearing failed; later
            // branches cover the other 403 subcodes.
            if (exception is WebsiteDeletedException || (forbidden != null && forbidden.X403Subcode == X403Subcode.WebsiteDeleted))
            {
                ShowMessage(Resources.ZenrilioSyncApplicationContext_WebsiteDeleted_SyncWillBeClosed, MessageBoxIcon.Warning);
                if (!_synchronizationService.ClearLocalDB())
                {
                    ShowMessage(Resources.ZenrilioSyncApplicationContext_CouldNotDeleteAllWebsiteData, MessageBoxIcon.Error);
                }

                CloseApplication();
            }
            else if (exception is AgreementNotSignedException)
            {
                ShowMessage(Resources.ZenrilioSyncApplicationContext_SignAgreement, MessageBoxIcon.Information);
                OpenAgreement();
            }
            else if (exception is SyncWebsiteNotNeededException)
            {
                ShowMessage(Resources.ZenrilioSyncApplicationContext_SyncWebsiteNotNeededForWebsite, MessageBoxIcon.Information);
            }
            else if (forbidden != null && forbidden.X403Subcode == X403Subcode.LicenseExpired)
            {
                ShowMessage(Resources.ZenrilioSyncApplicationContext_LicenseIsInactiveForMoreThan60Days_WebsiteWillBeDeleted, MessageBoxIcon.Warning);
            }
            else if (forbidden != null && forbidden.X403Subcode == X403Subcode.SynchronizationDateTooOld)
            {
                // Only this 403 subcode leads to a recovery attempt, which may start the loop
                // again.
                RecoverWebsite();
            }
            else if (exception is WorkstationLimitExceededException)
            {
                Notify(Resources.ZenrilioSyncApplicationContext_StopReason_WorkstationLimitExceeded, ToolTipIcon.Error);
            }
            else if (exception is InvalidWizardDataException)
            {
                Notify(string.Format(CultureInfo.CurrentCulture, Resources.ZenrilioSyncApplicationContext_SendWizardDataFailed_ReasonFormat, exception.Message), ToolTipIcon.Error);
            }
            else
            {
                // Any other 403 shows its own message; everything else, including a task that
                // ended without an exception, gets the generic reason.
                Notify(forbidden != null ? forbidden.Message : Resources.ZenrilioSyncApplicationContext_StopReason_Unknown, ToolTipIcon.Warning);
            }
        }

        private void SendWizardData(bool upgrade)
        {
            // Failures are caught, logged and shown, so a failed send never stops OnStart, which
            // goes on to start synchronization.
            try
            {
                if (upgrade)
                {
                    // The value the upgrade call returns is only written to the log.
                    Log.InfoFormat(CultureInfo.InvariantCulture, "Wysłano dane do kreatora aktualizacji: {0}", _synchronizationService.SendDataToUpgradeWizard());
                }
                else
                {
                    _synchronizationService.SendDataToWizard();
                }
            }
            catch (InvalidWizardDataException e)
            {
                Log.LogException(e, _syncAppSettingsService.ExtendedLogging);
                ShowMessage(string.Format(CultureInfo.CurrentCulture, Resources.ZenrilioSyncApplicationContext_SendWizardDataFailed_ReasonFormat, e.Message), MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                Log.LogException(e, _syncAppSettingsService.ExtendedLogging);
                ShowMessage(Resources.ZenrilioSyncApplicationContext_SendWizardDataFailed, MessageBoxIcon.Error);
            }
        }

        private void AttachToExistingWebsite()
        {
            var action = new AttachToExistingWebsiteAuthorizationAction(_synchronizationService, _applicationData);
            RunAdminAction(action);
        }

        /// <summary>
        /// Returns true when the website was deleted; the application then closes.
        /// </summary>
        private bool DeleteWebsite()
        {
            var action = new DeleteWebsiteAuthorizationAction(_synchronizationService, _applicationData);
            // On success the message is shown and the application closes; the true result also
            // keeps OnStart from starting synchronization.
            action.AfterAuthorizedActionSucceeded = message =>
            {
                ShowMessage(message, MessageBoxIcon.Information);
                CloseApplication();
            };
            return RunAdminAction(action);
        }

        private void RecoverWebsite()
        {
            // Silent mode never asks, so no recovery happens without a user; a No answer likewise
            // leaves the loop stopped.
            if (_syncLaunchCommands.SilentMode || MessageBoxHelper.ShowOnTop(Resources.ZenrilioSyncApplicationContext_RecoverWebsiteConfirmation, Resources.MessageBox_Caption_SyncApp, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            var action = new SimpleRecoveryAuthorizationAction(_synchronizationService);
            // The loop is stopped at this point because this runs from OnSynchronizationEnded
            // after the task was cleared, so a successful recovery starts it again.
            if (RunAdminAction(action))
            {
                StartSynchronization();
            }
        }

        /// <summary>
        /// The action's progress reaches the status window through the handler OnStart registered on the
        /// same synchronization service.
        /// </summary>
        private bool RunAdminAction<TResult, TForm>(AdminAuthorizationAction<TResult, TForm> action)
            where TResult : AdminAuthorizationResult
            where TForm : AuthorizationForm<TResult>, new()
        {
            // When the action calls DisableProgressAction, the bar goes back to 0 in continuous
            // mode.
            action.DisableProgressAction = () => _synchronizatorForm.SetProgress(new ProgressChangedEventArgs(0, false));
            _synchronizatorForm.Restore();
            return action.Execute();
        }

        private void Update()
        {
            // Nothing happens when no update is available; otherwise the updater gets the download
            // address and the status window, and the application closes.
            var updateInfo = _updateChecker.CheckForUpdate(_syncApplicationVersion.Version);
            if (updateInfo.IsUpdateAvailable)
            {
                _syncAppUpdater.Update(new Uri(updateInfo.DownloadUrl), _synchronizatorForm);
                CloseApplication();
            }
        }

        private void OpenAgreement()
        {
            try
            {
                // A failure to open the link is only logged; the agreement message has already
                // been shown.
                Process.Start(_synchronizationService.GetAgreementUrl());
            }
            catch (Exception e)
            {
                Log.LogException(e, _syncAppSettingsService.ExtendedLogging);
            }
        }

        private void SetStatus(ApplicationStatus status)
        {
            // Called from both the UI thread and the background task; Status is written directly,
            // while the tray text changes through BeginInvoke on the window.
            Status = status;
            string text;
            switch (status)
            {
                case ApplicationStatus.Locking:
                    text = Resources.ZenrilioSyncApplicationContext_NotifyIcon_StatusText_ExclusivenessClaiming;
                    break;
                case ApplicationStatus.Waiting:
                    text = Resources.ZenrilioSyncApplicationContext_NotifyIcon_StatusText_WaitingForExclusiveness;
                    break;
                case ApplicationStatus.Synchronizing:
                    text = Resources.ZenrilioSyncApplicationContext_NotifyIcon_StatusText_Synchronizing;
                    break;
                default:
                    text = Resources.ZenrilioSyncApplicationContext_NotifyIcon_StatusText_SynchronizationStopped;
                    break;
            }

            // The tray text holds at most 63 characters.
            string statusText = string.Format(CultureInfo.CurrentCulture, "{0} - {1}", Resources.MessageBox_Caption_SyncApp, text);
            // Example: a 70-character status keeps its first 63 characters, since a longer
            // NotifyIcon.Text throws ArgumentException.
            _synchronizatorForm.BeginInvoke(new Action(() => _notifyIcon.Text = statusText.Length > 63 ? statusText.Substring(0, 63) : statusText));
            _synchronizatorForm.AddLog(text);
        }

        private void SetMenuForRunningSynchronization(bool running)
        {
            _startSyncMenuItem.Enabled = !running;
            _stopSyncMenuItem.Enabled = running;
            _restartSyncMenuItem.Enabled = running;
        }

        private void Notify(string message, ToolTipIcon icon)
        {
            Log.Info(message);
            _synchronizatorForm.AddLog(message);
            // Silent mode keeps the log entries but drops the balloon; the balloon is posted
            // because Notify is also called from the background task.
            if (!_syncLaunchCommands.SilentMode)
            {
                _synchronizatorForm.BeginInvoke(new Action(() => _notifyIcon.ShowBalloonTip(5000, Resources.MessageBox_Caption_SyncApp, message, icon)));
            }
        }

        private void ShowMessage(string message, MessageBoxIcon icon)
        {
            Log.Info(message);
            _synchronizatorForm.AddLog(message);
            // In silent mode nothing waits for the user; otherwise the message box blocks the
            // calling thread until it is closed.
            if (!_syncLaunchCommands.SilentMode)
            {
                MessageBoxHelper.ShowOnTop(message, Resources.MessageBox_Caption_SyncApp, MessageBoxButtons.OK, icon);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes a second Dispose do nothing.
            if (!_disposed && disposing)
            {
                _disposed = true;
                StopSynchronization();
                _notifyIcon.Visible = false;
                _notifyIcon.Dispose();
                _synchronizatorForm.Dispose();
                if (_applicationLock != null)
                {
                    // A lock still held at this point is released directly, since Dispose does not
                    // wait for the task to reach its finally block.
                    _applicationLock.Release();
                }
            }

            base.Dispose(disposing);
        }
    }
}
