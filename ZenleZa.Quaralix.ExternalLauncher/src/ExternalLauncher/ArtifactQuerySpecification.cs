using System;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Specyfikacja zapytania o pakiety: nazwa (dokładna albo prefiks) i opcjonalnie dokładna wersja.
    /// Postać tekstowa: "Nazwa", "Nazwa*" (prefiks), z " 1.2.3.4" na końcu, gdy wersja jest podana.
    /// </summary>
    public sealed class ArtifactQuerySpecification : IEquatable<ArtifactQuerySpecification>
    {
        /// <summary>
        /// Marks prefix matching at the end of the name. It is stripped from Name and kept only as
        /// IsPrefix.
        /// </summary>
        private const string PrefixSymbol = "*";

        public ArtifactQuerySpecification(string name, Version version, bool isPrefix)
        {
            Name = name;
            Version = version;
            IsPrefix = isPrefix;
        }

        public string Name { get; }
        public Version Version { get; }
        public bool IsPrefix { get; }

        public static bool TryParse(string text, out ArtifactQuerySpecification specification)
        {
            specification = null;

            if (string.IsNullOrWhiteSpace(text))
                return false;

            string name = text;
            Version version = null;
            // Only the last space can split, so names may contain spaces. A space at index 0 never
            // splits.
            int separator = text.LastIndexOf(' ');
            if (separator > 0 && Version.TryParse(text.Substring(separator + 1), out var parsed))
            {
                name = text.Substring(0, separator);
                version = parsed;
            }

            // The marker is checked after the version is removed, so it must sit directly before
            // the space.
            bool isPrefix = name.EndsWith(PrefixSymbol, StringComparison.Ordinal);
            if (isPrefix)
                name = name.Substring(0, name.Length - PrefixSymbol.Length);

            // A bare "*", or "* 1.0", leaves an empty name and fails.
            if (name.Length == 0)
                return false;

            specification = new ArtifactQuerySpecification(name, version, isPrefix);
            return true;
        }

        /// <summary>
        /// Writes the form TryParse reads, so a parsed specification round-trips.
        /// </summary>
        public override string ToString()
        {
            return Name + (IsPrefix ? PrefixSymbol : string.Empty) + (Version != null ? " " + Version : string.Empty);
        }

        public bool Equals(ArtifactQuerySpecification other)
        {
            // Name compares ordinally and case-sensitively. Version compares by value, and two
            // null versions are equal.
            return other != null && Name == other.Name && Equals(Version, other.Version) && IsPrefix == other.IsPrefix;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ArtifactQuerySpecification);
        }

        public override int GetHashCode()
        {
            // Uses the same three fields as Equals, so equal specifications hash equally.
            return (Name?.GetHashCode() ?? 0) ^ (Version?.GetHashCode() ?? 0) ^ IsPrefix.GetHashCode();
        }
    }
}
