/*
 * Coordinates an update across running instances. A named mutex picks the instance that performs
 * it. The instance that creates the mutex broadcasts WindowMessages.NeedUpdate, downloads the
 * installer through DownloadForm to the path from IAutoUpdateHelper, and starts the installation.
 * An instance that finds the mutex already created skips straight to saving. Each instance that
 * does not throw ends by saving its ConfigName and SyncLaunchCommands through
 * SaveResetConfiguration, so they can be replayed later.
 */
using Zenrilio.Sync.App.CustomExceptions;
using Zenrilio.SyncCore.Common.ServiceArguments;
using Zenrilio.SyncCore.Common.Utils;
using log4net;
using System;
using System.Threading;
using System.Windows.Forms;

namespace Zenrilio.Sync.App.AutoUpdate
{
    public sealed class SyncAppUpdater : ISyncAppUpdater
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SyncAppUpdater));

        private readonly IAutoUpdateHelper _autoUpdateHelper;
        private readonly SyncLaunchArgs _syncLaunchArgs;
        private readonly SyncLaunchCommands _syncLaunchCommands;

        public SyncAppUpdater(IAutoUpdateHelper autoUpdateHelper, SyncLaunchArgs syncLaunchArgs, SyncLaunchCommands syncLaunchCommands)
        {
            if (autoUpdateHelper == null) throw new ArgumentNullException(nameof(autoUpdateHelper));
            if (syncLaunchArgs == null) throw new ArgumentNullException(nameof(syncLaunchArgs));
            if (syncLaunchCommands == null) throw new ArgumentNullException(nameof(syncLaunchCommands));

            _autoUpdateHelper = autoUpdateHelper;
            _syncLaunchArgs = syncLaunchArgs;
            _syncLaunchCommands = syncLaunchCommands;
        }

        public void Update(Uri downloadUrl, SynchronizatorForm mainForm)
        {
            if (downloadUrl == null) throw new ArgumentNullException(nameof(downloadUrl));

            // sprawdzamy, czy któraś instancja nie rozpoczęła procesu aktualizacji
            using (Mutex update = new Mutex(true, "TorrorexSync.LocalMutex.Update", out var startedByCurrentInstance))
            {
                // startedByCurrentInstance is true only when this call created the mutex. If
                // another instance still holds a handle to it, the download and install are
                // skipped.
                if (startedByCurrentInstance)
                {
                    // powiadamiamy inne instancje, że zaczynamy instalować aktualziację
                    NotifyOtherInstances(WindowMessages.NeedUpdate);

                    string installFileName = _autoUpdateHelper.GetInstallFilePath(downloadUrl);
                    DialogResult dialogResult;
                    using (var downloadForm = new DownloadForm(downloadUrl, installFileName))
                    {
                        if (mainForm != null)
                        {
                            // The main form is restored before the dialog opens. When there is no
                            // main form, the desktop window, wrapped in WindowWrapper, becomes the
                            // dialog owner.
                            mainForm.Restore();
                        }

                        dialogResult = downloadForm.ShowDialog((IWin32Window)mainForm ?? new WindowWrapper(NativeMethods.GetDesktopWindow()));
                    }

                    if (dialogResult == DialogResult.OK)
                    {
                        _autoUpdateHelper.RunInstallation(installFileName);
                    }
                    else
                    {
                        // Any dialog result other than OK ends Update with an exception flagged
                        // ShowErrorInfoToUser.Always, so the launch configuration is not saved.
                        throw new UpdateCancelledException("Instalacja aktualizacji jest wymagana do poprawnego działania Synchronizatora torrorex. Dalsza praca jest niemożliwa.", ShowErrorInfoToUser.Always);
                    }
                }
            }

            try
            {
                // Failures here are logged and shown in a message box but not rethrown, so Update
                // still returns normally.
                _autoUpdateHelper.SaveResetConfiguration(_syncLaunchArgs.ConfigName, _syncLaunchCommands);
            }
            catch (Exception ex)
            {
                Log.Error("Nie można zapisać ", ex);
                MessageBoxHelper.ShowOnTop(ex.Message, Properties.Resources.MessageBox_Caption_SyncApp, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void NotifyOtherInstances(uint message)
        {
            // PostMessage to HWND_BROADCAST queues the message for top-level windows and returns
            // without waiting for them to handle it.
            NativeMethods.PostMessage(NativeMethods.HWND_BROADCAST, message, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
