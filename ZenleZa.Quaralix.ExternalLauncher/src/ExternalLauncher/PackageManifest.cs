using System;
using System.Xml.Linq;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Manifest pakietu (element Package w kolumnie Manifest tabeli InsLauncher.Packages).
    /// </summary>
    public sealed class PackageManifest
    {
        /// <summary>
        /// The four arrays are required, though they may be empty. Server version, display names
        /// and required product version may be null.
        /// </summary>
        internal PackageManifest(ArtifactIdentity identity, PackageContentItem[] contents, LaunchScenario[] launchScenarios,
            DeployAction[] deployActions, PackageDependency[] dependencies, Version minimumServerVersion,
            bool requiresServerFullTextSupport, string displayName, string versionDisplayName, VersionRange requiredProductVersion)
        {
            Identity = identity ?? throw new ArgumentNullException(nameof(identity));
            Contents = contents ?? throw new ArgumentNullException(nameof(contents));
            LaunchScenarios = launchScenarios ?? throw new ArgumentNullException(nameof(launchScenarios));
            DeployActions = deployActions ?? throw new ArgumentNullException(nameof(deployActions));
            Dependencies = dependencies ?? throw new ArgumentNullException(nameof(dependencies));
            MinimumServerVersion = minimumServerVersion;
            RequiresServerFullTextSupport = requiresServerFullTextSupport;
            DisplayName = displayName;
            VersionDisplayName = versionDisplayName;
            RequiredProductVersion = requiredProductVersion;
        }

        public ArtifactIdentity Identity { get; }
        public PackageContentItem[] Contents { get; }
        /// <summary>
        /// ExternalWorkflow launches with the first entry, so the order of this array matters.
        /// </summary>
        public LaunchScenario[] LaunchScenarios { get; }
        public DeployAction[] DeployActions { get; }
        public PackageDependency[] Dependencies { get; }
        public Version MinimumServerVersion { get; }
        public bool RequiresServerFullTextSupport { get; }
        public string DisplayName { get; }
        public string VersionDisplayName { get; }
        public VersionRange RequiredProductVersion { get; }

        internal static PackageManifest FromXElement(XElement element)
        {
            // Parsing lives in PackageManifestXmlSerialization. This wrapper only exposes it
            // internally.
            return PackageManifestXmlSerialization.FromXElement(element);
        }
    }
}
