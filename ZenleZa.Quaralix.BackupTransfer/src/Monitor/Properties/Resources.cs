using System.Drawing;
using System.Resources;

namespace ZenleZa.Quaralix.BackupTransfer.Monitor.Properties
{
    /// <summary>
    /// Teksty i obrazy kontrolki monitora (Resources.resx).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Created on first access, then reused for every lookup.
        /// </summary>
        static ResourceManager _resourceManager;

        static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    // The base name must match the embedded name of Resources.resx. If it does
                    // not, lookups throw MissingManifestResourceException.
                    _resourceManager = new ResourceManager("ZenleZa.Quaralix.BackupTransfer.Monitor.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resourceManager;
            }
        }

        /// <summary>
        /// Uses the current UI culture and falls back to neutral resources. A key missing from
        /// every set returns null.
        /// </summary>
        static string GetString(string name)
        {
            return ResourceManager.GetString(name);
        }

        /// <summary>
        /// Returns null when no resource has this name.
        /// </summary>
        internal static Bitmap upload { get { return (Bitmap)ResourceManager.GetObject("upload"); } }

        /// <summary>
        /// Each property passes its own name as the key as a string literal. Renaming a key in the
        /// .resx needs the same change here, because the compiler does not check it.
        /// </summary>
        internal static string UnknownWorkerCommand { get { return GetString("UnknownWorkerCommand"); } }
        internal static string NonZeroWorkerProcessExitCodeMessage { get { return GetString("NonZeroWorkerProcessExitCodeMessage"); } }
        internal static string NoErrorMessageFromWorker { get { return GetString("NoErrorMessageFromWorker"); } }
        internal static string UploadToolTip { get { return GetString("UploadToolTip"); } }
        internal static string StartToolTip { get { return GetString("StartToolTip"); } }
        internal static string PauseToolTip { get { return GetString("PauseToolTip"); } }
        internal static string RetryToolTip { get { return GetString("RetryToolTip"); } }
        internal static string RemoveToolTip { get { return GetString("RemoveToolTip"); } }
        internal static string ReadyProgressCaption { get { return GetString("ReadyProgressCaption"); } }
        internal static string CheckingProgressCaption { get { return GetString("CheckingProgressCaption"); } }
        internal static string ProgressErrorCaption { get { return GetString("ProgressErrorCaption"); } }
        internal static string UploadingBytesProgressCaption { get { return GetString("UploadingBytesProgressCaption"); } }
        internal static string UploadedBytesProgressCaption { get { return GetString("UploadedBytesProgressCaption"); } }
        internal static string UploadingKilobytesProgressCaption { get { return GetString("UploadingKilobytesProgressCaption"); } }
        internal static string UploadedKilobytesProgressCaption { get { return GetString("UploadedKilobytesProgressCaption"); } }
        internal static string UploadingMegabytesProgressCaption { get { return GetString("UploadingMegabytesProgressCaption"); } }
        internal static string UploadedMegabytesProgressCaption { get { return GetString("UploadedMegabytesProgressCaption"); } }
    }
}
