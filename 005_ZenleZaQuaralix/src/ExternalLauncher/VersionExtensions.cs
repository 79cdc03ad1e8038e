using System;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    internal static class VersionExtensions
    {
        internal static bool IsGreaterThan(this Version version, Version otherVersion)
        {

            if (version is null)
                throw new ArgumentNullException(nameof(version));

            if (otherVersion is null)
                throw new ArgumentNullException(nameof(otherVersion));

            Version currentVersion = NormalizeVersion(version);
            Version otherNormalizeVersion = NormalizeVersion(otherVersion);

            return currentVersion > otherNormalizeVersion;
        }

		internal static bool IsLessThan(this Version version, Version otherVersion)
        {

            if (version is null)
                throw new ArgumentNullException(nameof(version));

            if (otherVersion is null)
                throw new ArgumentNullException(nameof(otherVersion));

            Version currentVersion = NormalizeVersion(version);
            Version otherNormalizeVersion = NormalizeVersion(otherVersion);

            return currentVersion < otherNormalizeVersion;
        }

        /// <summary>
        /// Undefined components are -1 in Version, which would sort "1.2" below "1.2.0"; replacing
        /// them with 0 makes, for example, 1.2 become 1.2.0.0.
        /// </summary>
        private static Version NormalizeVersion(Version otherVersion)
        {
            return new Version(
                otherVersion.Major == -1 ? 0 : otherVersion.Major,
                            otherVersion.Minor == -1 ? 0 : otherVersion.Minor,
                            otherVersion.Build == -1 ? 0 : otherVersion.Build,
                            otherVersion.Revision == -1 ? 0 : otherVersion.Revision
            );
        }
    }
}
