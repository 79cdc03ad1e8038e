namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Result of comparing a backup archive with the target server's version.
    /// </summary>
    public interface ICompareArchiveCompatibilityResult
    {
        /// <summary>
        /// If <c>true</c> then restoring database is allowed.
        /// </summary>
        bool RestoreAllowed { get; }

        /// <summary>
        /// If <c>true</c> database has been converted automatically to the new version.
        /// </summary>
        bool IsAutoConvertDatabasePerformed { get; }

        /// <summary>
        /// Provides additional information about success and warnings.
        /// </summary>
        string AdditionalInformation { get; }

        /// <summary>
        /// Internal version of the destination database, set alongside the flags above.
        /// </summary>
        int DestinationInternalDatabaseVersion { get; }
    }
}
