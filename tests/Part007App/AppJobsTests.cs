/*
 * Drives the synchronizer application through AppRun, starting from its command line, against the
 * test SQL Server and web service. Tests answer message boxes, fill dialogs, post window messages,
 * and then check the log, database rows, the web service's state and files on disk. They share
 * outside state: program settings, the single fnx__Zenrilio row, the website's status and the
 * update folder. Each test that changes this state restores it in finally. The named xUnit
 * collection keeps these tests from running in parallel with the other tests of that collection.
 * The logged licence stop reason marks a start that got through.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zenrilio.Sync.App;
using Zenrilio.Sync.App.AdminAuthorization;
using Zenrilio.Sync.App.AutoUpdate;
using Zenrilio.Sync.App.Properties;
using Zenrilio.SyncCore.Common.ServiceArguments;
using Zenrilio.SyncCore.Common.Services.GT;

namespace Zenrilio.Tests.Part007App
{
    /// <summary>The synchronizer's own jobs, each from its start command (Program.Main), over the SQL and web stand-ins.</summary>
    [Collection("AutoMapper")]
    public class AppJobsTests
    {
        /// <summary>
        /// True once the unknown-licence stop reason is in the log. The tests treat this as the
        /// sign that the start reached the licence check.
        /// </summary>
        private static bool LicenceStopLogged(AppRun app) => AppRun.Logged(Resources.ZenrilioSyncApplicationContext_StopReason_Unknown);

        /// <summary>A start without launch arguments, and one whose WebSyncBaseUrl is no https address, end with their message.</summary>
        [Fact]
        public void StartRefusesMissingArgumentsAndAServerAddressThatIsNotHttps()
        {
            // A null first argument together with an empty array starts the program with no launch
            // arguments at all.
            using (var app = new AppRun(null, new string[0]))
            {
                Assert.Equal(Resources.Program_AppHasToBeRunWithCommandLineArguments, app.Answer());
                Assert.True(app.Ended());
            }

            // The settings element is changed in place and restored in finally, so later starts
            // see the https address again.
            KeyValueConfigurationElement address = AppRun.ProgramSettings()["WebSyncBaseUrl"];
            string kept = address.Value;
            address.Value = kept.Replace("https:", "http:");
            try
            {
                using (var app = new AppRun("-silent"))
                {
                    Assert.StartsWith("Niepoprawny adres serwera", app.Answer());
                    Assert.True(app.Ended());
                    // Nothing about an update check is logged, which shows the address is refused
                    // before any update check starts.
                    Assert.False(AppRun.Logged("Sprawdzanie dostępności aktualizacji"));
                }
            }
            finally
            {
                address.Value = kept;
            }
        }

        /// <summary>
        /// The notifications raise one event per message and swallow a repeat within two seconds; the configuration's own
        /// messages (here attach) count once registered for it and are consumed.
        /// </summary>
        [Fact]
        public void NotificationsRaiseOneEventPerMessageAndSwallowQuickRepeats()
        {
            // Used as a message filter: PreFilterMessage returns true only for messages it
            // consumes.
            var notifications = new ZenrilioSyncApplicationNotifications();
            var raised = new List<string>();
            notifications.Close += (sender, e) => raised.Add("Close");
            notifications.NeedUpdate += (sender, e) => raised.Add("NeedUpdate");
            notifications.AttachToExistingWebsite += (sender, e) => raised.Add("Attach");
            // Until the configuration's messages are registered, the attach message id is not
            // recognised.
            WindowMessages.RegisterPodmiotSpecificMessages(AppRun.ConfigName);
            Func<uint, bool> send = id =>
            {
                Message message = Message.Create(IntPtr.Zero, (int)id, IntPtr.Zero, IntPtr.Zero);
                return notifications.PreFilterMessage(ref message);
            };

            // The second Close comes within two seconds and raises nothing, so Close appears only
            // once in raised. Close and NeedUpdate are passed on (false), while attach is consumed
            // (true).
            Assert.False(send(WindowMessages.Close));
            Assert.False(send(WindowMessages.Close));
            Assert.False(send(WindowMessages.NeedUpdate));
            Assert.True(send(WindowMessages.AttachToExistingWebsite));
            Assert.Equal(new[] { "Close", "NeedUpdate", "Attach" }, raised);
        }

        [Fact]
        public void CloseMessageEndsTheRunningApplication()
        {
            using (var app = new AppRun("-silent"))
            {
                // Close is posted only after the start has finished, so the running message loop
                // is the one that receives it.
                app.WaitFor(() => LicenceStopLogged(app));
                app.Post(WindowMessages.Close);
                Assert.True(app.Ended(30));
                Assert.Null(app.Error);
            }
        }

        [Fact]
        public void AttachJoinsTheExistingWebsiteAfterTheAdminSignIn()
        {
            using (var app = new AppRun("-silent", "-attach"))
            {
                // Clicks OK after entering e-mail, password and website address.
                app.Fill(app.Wait<AdminAuthorizationWebsiteForm>(), "OK", "admin@sklep.test", "Admin123!", "sklep.test");
                app.WaitFor(() => System.Windows.Forms.Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm"));
                var web = AppRun.WebState();
                Assert.Equal("sklep.test", (string)web["Attached"]["Website"]);
                Assert.Equal((string)web["ApiKey"], new GTProductDBApi().GetApiKey(AppRun.Connection));
                Assert.Equal(3, Convert.ToInt32(AppRun.Scalar("SELECT mt_SyncState FROM fnx__Zenrilio")));
                Assert.True(Convert.ToInt32(AppRun.Scalar("SELECT COUNT(*) FROM fnx_TowarSynch")) > 0);
                Assert.Equal(Resources.ZenrilioSyncApplicationContext_AttachToExistingWebsiteSucceeded, app.Answer());
                Assert.Equal(Resources.ZenrilioSyncApplicationContext_AttachToExistingWebsiteSucceeded_RefreshServiceAndRestartSyncApp, app.Answer());
                app.WaitFor(() => LicenceStopLogged(app));
            }
        }

        [Fact]
        public void DeleteRemovesTheWebsiteAfterTheAdminSignInAndCloses()
        {
            // The finally block runs even when an assert fails, so the next tests find an attached
            // website and a settings row.
            try
            {
                using (var app = new AppRun("-silent", "-delete"))
                {
                    app.Fill(app.Wait<AdminAuthorizationForm>(), "OK", "admin@sklep.test", "Admin123!");
                    Assert.True(app.Ended(), "the application closes after the website is deleted");
                    Assert.Null(app.Error);
                }

                Assert.Equal("Deleted", (string)AppRun.WebState()["WebsiteStatus"]);
                Assert.Equal(0, Convert.ToInt32(AppRun.Scalar("SELECT COUNT(*) FROM fnx__Zenrilio")));
            }
            finally
            {
                // The shop's website and the settings row a new installation holds, for the next start.
                AppRun.ReattachWebsite();
                // Inserts only into an empty table, so a deletion that never happened leaves no
                // second row.
                AppRun.Scalar("INSERT INTO fnx__Zenrilio (mt_SyncState, mt_ApiKey) SELECT @p0, @p1 WHERE NOT EXISTS (SELECT 1 FROM fnx__Zenrilio)", 0, "");
            }
        }

        [Fact]
        public void SimpleRecoveryRunsAfterTheShopRefusesOldDataAndTheAdminSignIn()
        {
            // The local data were last synchronized long ago: the shop refuses them (403 SynchronizationDateTooOld).
            AppRun.Scalar("UPDATE fnx__Zenrilio SET mt_LastSyncDate = @p0", new DateTime(2020, 1, 1));
            // Taken before the run, so both recovery timestamps must be later than this moment.
            var started = DateTime.UtcNow;
            try
            {
            using (var app = new AppRun())
            {
                // "Yes" accepts the recovery confirmation; the admin sign-in follows.
                Assert.Equal(Resources.ZenrilioSyncApplicationContext_RecoverWebsiteConfirmation, app.Answer("Yes"));
                app.Fill(app.Wait<AdminAuthorizationForm>(), "OK", "admin@sklep.test", "Admin123!");
                Assert.Equal(Resources.ZenrilioSyncApplicationContext_RecoverWebsiteSucceeded, app.Answer());
                var web = AppRun.WebState();
                Assert.True((DateTime)web["RecoveryStarted"] > started && (DateTime)web["RecoveryDone"] > (DateTime)web["RecoveryStarted"]);
                Assert.True(Convert.ToInt32(AppRun.Scalar("SELECT COUNT(*) FROM fnx_TowarSynch")) > 0);
                // The synchronization starts again and gets through to the licence check.
                app.WaitFor(() => LicenceStopLogged(app));
            }
            }
            finally
            {
                // Only a row that still holds the old date is moved to now.
                AppRun.Scalar("UPDATE fnx__Zenrilio SET mt_LastSyncDate = @p0 WHERE mt_LastSyncDate < @p1", DateTime.Now, new DateTime(2021, 1, 1));
            }
        }

        [Fact]
        public void WrongAdminLoginReopensTheDialogWithItsMessage()
        {
            using (var app = new AppRun("-silent", "-delete"))
            {
                // The wrong password reopens the same dialog with its wrong-data label visible.
                // Cancelling then leaves the website undeleted and lets the start continue.
                app.Fill(app.Wait<AdminAuthorizationForm>(), "OK", "admin@sklep.test", "zle-haslo");
                AdminAuthorizationForm again = app.Wait<AdminAuthorizationForm>();
                Assert.Contains(AppRun.All(again).OfType<Label>(), l => l.Visible && l.Text == Resources.AdminAuthorizationForm_WrongAuthenticationData);
                app.Fill(again, "Anuluj");
                app.WaitFor(() => LicenceStopLogged(app));
                Assert.NotEqual("Deleted", (string)AppRun.WebState()["WebsiteStatus"]);
            }
        }

        [Fact]
        public void UpdateDownloadsTheInstallerAndSavesTheConfigurationForTheReset()
        {
            // Placing a version file and an installer in this folder is what offers an update.
            string updates = Path.Combine(AppRun.Root, "stubs/WebSync/run/updates");
            string update = Path.Combine(SyncLaunchArgsHelper.GetPodmiotConfigPath(), AppRun.ConfigName + ".update");
            // The local path the installer is downloaded to. It is deleted first, so the compare
            // checks newly downloaded bytes.
            string download = new AutoUpdateHelper().GetInstallFilePath(new Uri("https://127.0.0.1/Updates/ZenrilioSyncSetup.msi"));
            var installer = new byte[300000];
            new Random(7).NextBytes(installer);
            try
            {
                File.Delete(download);
                using (var app = new AppRun("-silent"))
                {
                    // A newer version appears while the program runs; another copy's NeedUpdate message makes this one
                    // check, download it (the installer itself runs only on Windows), save its configuration for the reset and close.
                    app.WaitFor(() => LicenceStopLogged(app));
                    File.WriteAllBytes(Path.Combine(updates, "ZenrilioSyncSetup.msi"), installer);
                    File.WriteAllText(Path.Combine(updates, "version.txt"), "99.0.0.0");
                    app.Post(WindowMessages.NeedUpdate);
                    app.Fill(app.Wait<DownloadForm>(), "Pobierz");
                    Assert.True(app.Ended());
                    Assert.Null(app.Error);
                    Assert.Equal(installer, File.ReadAllBytes(download));
                    // The saved configuration is compared line by line; the reset test writes the
                    // same three lines.
                    Assert.Equal(new[] { "False", "True", "False" }, File.ReadAllLines(update));
                }

                // Both files are removed so that the second run has to produce them again.
                File.Delete(update);
                File.Delete(download);
                // A version of two parts (the service sends its unset build and revision as -1).
                File.WriteAllText(Path.Combine(updates, "version.txt"), "99.1");
                using (var app = new AppRun("-silent"))
                {
                    // The start's update check finds it too: downloaded, saved for the reset, and the start goes on.
                    app.Fill(app.Wait<DownloadForm>(), "Pobierz");
                    app.WaitFor(() => LicenceStopLogged(app));
                    Assert.Equal(installer, File.ReadAllBytes(download));
                    Assert.True(File.Exists(update));
                }
            }
            finally
            {
                File.Delete(Path.Combine(updates, "version.txt"));
                File.Delete(Path.Combine(updates, "ZenrilioSyncSetup.msi"));
                File.Delete(update);
            }
        }

        [Fact]
        public void ResetRestartsTheSavedConfigurationFromItsUpdateFile()
        {
            // The GT launch arguments must read successfully before the update file is placed.
            Assert.True(SyncLaunchArgsHelper.TryReadLaunchArguments(AppRun.Args("GT"), out _, out _, false));
            string update = Path.Combine(SyncLaunchArgsHelper.GetPodmiotConfigPath(), AppRun.ConfigName + ".update");
            File.WriteAllLines(update, new[] { "False", "True", "False" });
            var started = DateTime.Now;
            // Runs the program's assembly with -reset and allows it 60 seconds to exit.
            using (var reset = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\" -reset") { UseShellExecute = false }))
            {
                Assert.True(reset.WaitForExit(60000));
            }

            // The reset consumes the update file.
            Assert.False(File.Exists(update));
            int restarted = 0;
            // Polls up to 150 times at 200 ms, about 30 seconds, for the restarted process, then
            // kills it so it does not outlive the test.
            for (int i = 0; i < 150 && (restarted = Restarted()) == 0; i++) System.Threading.Thread.Sleep(200);
            Assert.NotEqual(0, restarted);
            Process.GetProcessById(restarted).Kill();
        }

        /// <summary>The process started by the reset: the program with "-config NAME -silent".</summary>
        private static int Restarted()
        {
            // Each numeric folder under /proc is a process. Its cmdline holds NUL-separated
            // arguments, turned into spaces here. A process can exit during the scan, so
            // unreadable entries are skipped.
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                string cmdline;
                try { cmdline = File.ReadAllText(Path.Combine(dir, "cmdline")).Replace('\0', ' '); }
                catch (Exception) { continue; }
                if (cmdline.Contains("Zenrilio.Sync.App.exe -config " + AppRun.ConfigName + " -silent") && int.TryParse(Path.GetFileName(dir), out int pid))
                    return pid;
            }

            // 0 means no matching process was found.
            return 0;
        }
    }
}
