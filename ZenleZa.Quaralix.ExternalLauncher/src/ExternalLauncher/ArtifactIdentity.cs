using System;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Nazwa artefaktu (pakietu, produktu) wraz z jego wersją. Postać tekstowa: "Nazwa 1.2.3.4";
    /// wersja jest po ostatniej spacji, więc nazwa może zawierać spacje.
    /// </summary>
    public sealed class ArtifactIdentity
    {
        public ArtifactIdentity(string name, Version version)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Nazwa artefaktu nie może być pusta.", nameof(name));

            Name = name;
            Version = version ?? throw new ArgumentNullException(nameof(version));
        }

        public string Name { get; }
        public Version Version { get; }

        public static bool TryParse(string text, out ArtifactIdentity identity)
        {
            identity = null;
            int separator = text?.LastIndexOf(' ') ?? -1;

            if (separator <= 0 || !Version.TryParse(text.Substring(separator + 1), out var version))
                return false;

            identity = new ArtifactIdentity(text.Substring(0, separator), version);
            return true;
        }

        public override string ToString()
        {
            return Name + " " + Version;
        }
    }
}
