/*
 * Auto-update steps: resolve an installer path from a URI, run it, and save or reset
 * configurations.
 */
namespace Zenrilio.Sync.App.AutoUpdate
{
    using System;
    using SyncCore.Common.ServiceArguments;

    public interface IAutoUpdateHelper
    {
        string GetInstallFilePath(Uri msiUri);

        void ResetSavedConfigurations();

        void RunInstallation(string fileName);

        void SaveResetConfiguration(string configName, SyncLaunchCommands syncLaunchCommands);
    }
}
