/*
 * Exception type that VersionRange throws when a parsed or constructed upper bound lies below the
 * lower bound.
 */
using System;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    public class VersionRangeException : Exception
    {
        public VersionRangeException() { }

        public VersionRangeException(string message) : base(message) { }

        public VersionRangeException(string message, Exception innerException) : base(message, innerException) { }
    }
}
