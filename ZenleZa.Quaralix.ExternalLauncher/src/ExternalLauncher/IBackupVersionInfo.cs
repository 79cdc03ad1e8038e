namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Interface <c>IBackupVersionInfo</c> holds methods for comparing backup version with server.
    /// </summary>
    public interface IBackupVersionInfo
    {
        /// <summary>
        /// Implementations report whether the backup may be restored on the current server and any
        /// conversion done.
        /// </summary>
        ICompareArchiveCompatibilityResult CheckCompatibilityArchiveWithServerVersion();
        bool IsDeploymentNameRequireRebuild(string productName, string destinationDatabaseName);
    }
}
