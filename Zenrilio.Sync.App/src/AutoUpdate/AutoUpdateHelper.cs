/*
 * Saves launch options before an update, replays them afterwards, and finds and starts the
 * installer. SaveResetConfiguration writes one "<configName>.update" file into the directory given
 * by SyncLaunchArgsHelper.GetPodmiotConfigPath. ResetSavedConfigurations later reads every such
 * file, starts the current executable again with matching switches, and deletes the file.
 * GetInstallFilePath picks the local target for a downloaded installer, and RunInstallation starts
 * it.
 */
using Zenrilio.SyncCore.Common.ServiceArguments;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Zenrilio.Sync.App.AutoUpdate
{
    public class AutoUpdateHelper : IAutoUpdateHelper
    {
        public void SaveResetConfiguration(string configName, SyncLaunchCommands syncLaunchCommands)
        {
            if (string.IsNullOrWhiteSpace(configName))
                throw new ArgumentNullException(nameof(configName));

            if (syncLaunchCommands == null) throw new ArgumentNullException(nameof(syncLaunchCommands));

            // The file name is the configuration name plus ".update". Writing opens it with append
            // set to false, so saving the same configuration again overwrites the earlier file.
            var filePath = Path.Combine(SyncLaunchArgsHelper.GetPodmiotConfigPath(),
                String.Format(CultureInfo.InvariantCulture, "{0}.update", configName));

            using (StreamWriter outputFile = new StreamWriter(filePath, false))
            {
                // Line order matters: the reader parses line one as SendWizardData, line two as
                // SilentMode and line three as SendWizardUpgradeData. Each value is written as
                // True or False.
                outputFile.WriteLine(syncLaunchCommands.SendWizardData);
                outputFile.WriteLine(syncLaunchCommands.SilentMode);
                outputFile.WriteLine(syncLaunchCommands.SendWizardUpgradeData);
            }
        }

        public void ResetSavedConfigurations()
        {
            var searchPattern = "*.update";
            var filePaths = Directory.GetFiles(SyncLaunchArgsHelper.GetPodmiotConfigPath(), searchPattern);

            foreach (var filePath in filePaths)
            {
                try
                {
                    var syncLaunchCommands = new SyncLaunchCommands();
                    using (StreamReader inputFile = new StreamReader(filePath))
                    {
                        // A file with fewer than three lines, or with a line that is not a
                        // boolean, throws here. The catch below then skips that file and leaves it
                        // in place.
                        syncLaunchCommands.SendWizardData = bool.Parse(inputFile.ReadLine());
                        syncLaunchCommands.SilentMode = bool.Parse(inputFile.ReadLine());
                        syncLaunchCommands.SendWizardUpgradeData = bool.Parse(inputFile.ReadLine());
                    }
                    string configName = Path.GetFileNameWithoutExtension(filePath);
                    // Flags that are not set become empty strings. For config "main" with only
                    // SendWizardData and SendWizardUpgradeData set, the result is "-config main
                    // -send  -sendUpgrade", with a double space.
                    string arguments = String.Format(CultureInfo.InvariantCulture, "-config {0} {1} {2} {3}", configName, syncLaunchCommands.SendWizardData ? "-send" : "",
                        syncLaunchCommands.SilentMode ? "-silent" : "", syncLaunchCommands.SendWizardUpgradeData ? "-sendUpgrade" : "");
                    Process.Start(Application.ExecutablePath, arguments);

                    // The file is deleted only after the new process has started, so a file whose
                    // relaunch threw stays and is tried again on the next call.
                    File.Delete(filePath);
                }
                catch
                {
                    // do nothing
                }
            }
        }

        public string GetInstallFilePath(Uri msiUri)
        {
            if (msiUri == null) throw new ArgumentNullException(nameof(msiUri));
            // Only the last path segment is kept: a LocalPath of /files/setup.msi gives setup.msi,
            // and any query string is ignored.
            string fileName = Path.GetFileName(msiUri.LocalPath);

            var downloadFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                , "Contoso", "Torrorex", "Downloads");

            if (!Directory.Exists(downloadFolder))
            {
                Directory.CreateDirectory(downloadFolder);
            }

            return Path.Combine(downloadFolder, fileName);
        }

        public void RunInstallation(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentNullException(nameof(fileName));
            OperatingSystem os = Environment.OSVersion;
            // On major version 6 or higher, the installer starts through its shell association. On
            // older NT versions, a non-admin user is warned and msiexec runs with the runas verb
            // to ask for elevated credentials. On a non-NT platform nothing is started.
            if (os.Platform == PlatformID.Win32NT && os.Version.Major >= 6)
            {
                Process.Start(fileName);
            }
            else if (os.Platform == PlatformID.Win32NT)
            {
                if (!NativeMethods.IsUserAnAdmin())
                {
                    MessageBoxHelper.ShowOnTop(Properties.Resources.AutoUpdateHelper_CurrentUserHasNoRequiredPrivilleges_SpecifyAdminUserPassword,
                        Properties.Resources.MessageBox_Caption_SyncApp,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Process.Start(new ProcessStartInfo("msiexec.exe")
                    {
                        Arguments = string.Format(CultureInfo.InvariantCulture, "/i \"{0}\"", fileName),
                        Verb = "runas",
                    });
                    return;
                }
                Process.Start(fileName);
            }
        }
    }
}
