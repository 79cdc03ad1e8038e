/*
 * Compares two Version values after replacing undefined components with zero, so a version written
 * with fewer parts ranks equal to its zero-padded form. Each comparison method rejects null
 * arguments, normalizes both sides and then uses the built-in Version operators.
 */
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

            // With the same normalization, 1.2 is not less than 1.2.0, while 1.2 is less than
            // 1.2.1.
            Version currentVersion = NormalizeVersion(version);
            Version otherNormalizeVersion = NormalizeVersion(otherVersion);

            return currentVersion < otherNormalizeVersion;
        }

        /// <summary>
        /// Undefined components are -1 in Version, which would sort "1.2" below "1.2.0"; replacing
        /// them with 0 makes, for example, 1.2 become 1.2.0.0.
        /// </summary>
        private static Version NormalizeVersion(Version version)
        {
            return new Version(
                version.Major == -1 ? 0 : version.Major,
                            version.Minor == -1 ? 0 : version.Minor,
                            version.Build == -1 ? 0 : version.Build,
                            version.Revision == -1 ? 0 : version.Revision
            );
        }
    }
}
