using System;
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
        private static bool LicenceStopLogged(AppRun app) => AppRun.Logged(Resources.ZenrilioSyncApplicationContext_StopReason_Unknown);

        [Fact]
        public void CloseMessageEndsTheRunningApplication()
        {
            using (var app = new AppRun("-silent"))
            {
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
                AppRun.Scalar("INSERT INTO fnx__Zenrilio (mt_SyncState, mt_ApiKey) SELECT @p0, @p1 WHERE NOT EXISTS (SELECT 1 FROM fnx__Zenrilio)", 0, "");
            }
        }

        [Fact]
        public void WrongAdminLoginReopensTheDialogWithItsMessage()
        {
            using (var app = new AppRun("-silent", "-delete"))
            {
                app.Fill(app.Wait<AdminAuthorizationForm>(), "OK", "admin@sklep.test", "zle-haslo");
                AdminAuthorizationForm again = app.Wait<AdminAuthorizationForm>();
                Assert.Contains(AppRun.All(again).OfType<Label>(), l => l.Visible && l.Text == Resources.AdminAuthorizationForm_WrongAuthenticationData);
                app.Fill(again, "Anuluj");
                app.WaitFor(() => LicenceStopLogged(app));
                Assert.NotEqual("Deleted", (string)AppRun.WebState()["WebsiteStatus"]);
            }
        }

        [Fact]
        public void ResetRestartsTheSavedConfigurationFromItsUpdateFile()
        {
            Assert.True(SyncLaunchArgsHelper.TryReadLaunchArguments(AppRun.Args("GT"), out _, out _, false));
            string update = Path.Combine(SyncLaunchArgsHelper.GetPodmiotConfigPath(), AppRun.ConfigName + ".update");
            File.WriteAllLines(update, new[] { "False", "True", "False" });
            var started = DateTime.Now;
            using (var reset = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\" -reset") { UseShellExecute = false }))
            {
                Assert.True(reset.WaitForExit(60000));
            }

            Assert.False(File.Exists(update));
            int restarted = 0;
            for (int i = 0; i < 150 && (restarted = Restarted()) == 0; i++) System.Threading.Thread.Sleep(200);
            Assert.NotEqual(0, restarted);
            Process.GetProcessById(restarted).Kill();
        }

        /// <summary>The process started by the reset: the program with "-config NAME -silent".</summary>
        private static int Restarted()
        {
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                string cmdline;
                try { cmdline = File.ReadAllText(Path.Combine(dir, "cmdline")).Replace('\0', ' '); }
                catch (Exception) { continue; }
                if (cmdline.Contains("Zenrilio.Sync.App.exe -config " + AppRun.ConfigName + " -silent") && int.TryParse(Path.GetFileName(dir), out int pid))
                    return pid;
            }

            return 0;
        }
    }
}
