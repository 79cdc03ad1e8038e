/*
 * Holds the flags TryReadLaunchArguments sets from command-line switches. Delete, SendWizardData,
 * SendWizardUpgradeData and AttachToExistingWebsite are set at most one at a time.
 */
namespace Zenrilio.SyncCore.Common.ServiceArguments
{
    public class SyncLaunchCommands
    {
        public bool Reset { get; set; }

        public bool SilentMode { get; set; }

        public bool SendWizardData { get; set; }

        public bool SendWizardUpgradeData { get; set; }

        public bool Delete { get; set; }

        public bool AttachToExistingWebsite { get; set; }
    }
}
