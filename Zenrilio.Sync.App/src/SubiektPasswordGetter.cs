/*
 * Obtains the Subiekt boss password for the launch arguments and then saves the arguments; for any
 * other product it does nothing. In single-user mode the first request clears the password without
 * asking, and only a request after a wrong password opens ConfigurationForm. KernelLoader calls it
 * before loading and again after each rejected password.
 */
namespace Zenrilio.Sync.App
{
    using System;
    using System.Windows.Forms;

    using Zenrilio.Sync.App.CustomExceptions;
    using Zenrilio.SyncCore.Common.Services;
    using Zenrilio.SyncCore.Common.App;
    using Zenrilio.SyncCore.Common.ServiceArguments;
    using Zenrilio.Sync.App.Properties;

    public sealed class SubiektPasswordGetter : ISubiektPasswordGetter
    {
        private readonly ISyncAppSettingsService _syncAppSettingsService;

        public SubiektPasswordGetter(ISyncAppSettingsService syncAppSettingsService)
        {
            if (syncAppSettingsService == null)
            {
                throw new ArgumentNullException("syncAppSettingsService");
            }

            _syncAppSettingsService = syncAppSettingsService;
        }

        public void GetSubiektUserPassword(SyncLaunchArgs zenrilioSyncArgs, bool afterWrongPassword)
        {
            if (zenrilioSyncArgs.Product == ProductEnum.Subiekt)
            {
                // The afterWrongPassword check lets a single-user retry reach the form. Without
                // it, each rejected password would just be cleared again and KernelLoader would
                // loop without ever prompting.
                if (zenrilioSyncArgs.SubiektSingleUser && !afterWrongPassword)
                {
                    zenrilioSyncArgs.SubiektUserPass = null;
                }
                else
                {
                    DialogResult result;
                    using (var configForm = new ConfigurationForm(zenrilioSyncArgs, afterWrongPassword))
                    {
                        result = configForm.ShowDialog();
                    }

                    // Any result other than OK, including closing the form, ends the attempt. An
                    // information box is shown first, and the thrown exception stops
                    // KernelLoader's retry loop before anything is saved.
                    if (result != DialogResult.OK)
                    {
                        RtlAwareMessageBox.Show(Resources.SubiektPasswordGetter_BossPasswordNotSpecified_AppWillBeClosed, Resources.MessageBox_Caption_SyncApp, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        throw new CancelledBossPasswordException("Anulowano podanie hasła Szefa");
                    }
                }

                SyncLaunchArgsHelper.SaveLaunchArguments(zenrilioSyncArgs, _syncAppSettingsService.ExtendedLogging);
            }
        }
    }
}
