using System;
using System.Xml.Linq;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Scenariusz uruchomienia pakietu: nazwa i plik startowy (ścieżka względem katalogu wdrożenia).
    /// </summary>
    public sealed class LaunchScenario
    {
        /// <summary>
        /// Name is required. StartupFile may be null when the scenario has no startup file.
        /// </summary>
        private LaunchScenario(string name, string startupFile)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            StartupFile = startupFile;
        }

        public string Name { get; }
        public string StartupFile { get; }

        internal static LaunchScenario FromXElement(XElement element)
        {
            // A missing Name attribute converts to null, and the constructor then throws
            // ArgumentNullException. A missing StartupFile is allowed.
            return new LaunchScenario((string)element.Attribute("Name"), (string)element.Attribute("StartupFile"));
        }

        internal XElement ToXElement()
        {
            // A null StartupFile adds no attribute, since XElement skips null content, so
            // FromXElement reads it back as null.
            return new XElement("LaunchScenario", new XAttribute("Name", Name),
                StartupFile != null ? new XAttribute("StartupFile", StartupFile) : null);
        }
    }
}
