namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Teksty komunikatów biblioteki.
    /// </summary>
    internal static class ExternalWorkflowResources
    {
        internal const string PackageExceptionMessage = "Błąd pakietu.";
        internal const string PackageManifestExceptionMessage = "Manifest pakietu jest niepoprawny.";
        internal const string VersionRange_UpperBoundLowerThanLowerBound = "Górna granica zakresu wersji jest niższa od dolnej.";
        internal const string VersionRange_TooManyCommas = "Zakres wersji może zawierać najwyżej jeden przecinek.";
        /// <summary>
        /// Four parts is the most System.Version holds.
        /// </summary>
        internal const string VersionRange_TooManyDots = "Wersja może mieć najwyżej cztery części.";
        /// <summary>
        /// Takes the rejected fragment as its single format argument.
        /// </summary>
        internal const string VersionRange_InvalidFragment = "Niepoprawny fragment wersji: '{0}'.";
        internal const string VersionRange_StarsBeforeNumbers = "Symbol '*' nie może poprzedzać liczb w wersji.";
    }
}
