/*
 * Converts a package manifest to and from its Package XML element. Reading checks the root name
 * and requires a parsable Identity and a Contents element. Other attributes and sections are
 * optional and fall back to empty strings, empty arrays, null or false. Writing always emits the
 * four sections but adds optional attributes only when they differ from those fallbacks, so a
 * round trip restores the same values.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace ZenleZa.Quaralix.ExternalLauncher
{
	internal static class PackageManifestXmlSerialization
	{
		private const string ContentsElementName = "Contents";
		private const string DependenciesElementName = "Dependencies";
		private const string DependencyElementName = "Dependency";
		private const string DependencyKindAttributeName = "Kind";
		private const string DependencySpecificationAttributeName = "Specification";
		private const string DeployActionElementName = "DeployAction";
		private const string DeployActionsElementName = "DeployActions";
		private const string DisplayNameAttributeName = "DisplayName";
		private const string IdentityAttributeName = "Identity";
		private const string LaunchScenarioElementName = "LaunchScenario";
		private const string LaunchScenariosElementName = "LaunchScenarios";
		private const string MinimumServerVersionAttributeName = "MinimumServerVersion";
		private const string RequiredProductVersionAttributeName = "RequiredProductVersion";
		private const string RequiresServerFullTextSupportAttributeName = "RequiresServerFullTextSupport";
		private const string RootElementName = "Package";
		private const string VersionDisplayNameAttributeName = "VersionDisplayName";

		internal static PackageManifest FromXElement(XElement element)
		{
			if (element == null)
				throw new ArgumentNullException(nameof(element));

			if (element.Name != RootElementName)
				throw new PackageManifestException();

			try
			{
				ArtifactIdentity identity = GetIdentity(element);

				// A missing or unparsable Identity is the only attribute failure that rejects the
				// manifest. This exception type is outside the filter below, so it propagates as
				// is.
				if (identity == null)
					throw new PackageManifestException();

                string displayName = GetDisplayName(element) ?? string.Empty;
                string versionDisplayName = GetVersionDisplayName(element) ?? string.Empty;
                var minimumServerVersion = GetMinimumServerVersion(element);
				bool requiresServerFullTextSupport = GetRequiresServerFullTextSupport(element);
				// Contents is required. A missing element makes GetContents dereference null, and
				// the catch below wraps the resulting NullReferenceException.
				PackageContentItem[] contents = GetContents(element);
				LaunchScenario[] launchScenarios = GetLaunchScenarios(element);
				DeployAction[] deployActions = GetDeployActions(element);
				PackageDependency[] dependencies = GetDependencies(element);
                VersionRange requiredProductVersion = GetRequiredProductVersion(element);

				return new PackageManifest(identity, contents, launchScenarios, deployActions, dependencies,
					minimumServerVersion, requiresServerFullTextSupport, displayName, versionDisplayName,
					requiredProductVersion);
			}
			catch (Exception ex) when (ex is NullReferenceException || ex is ArgumentException || ex is FormatException || ex is OverflowException)
			{
				// Only these four types, thrown by parsers, constructors or null dereferences,
				// become PackageManifestException with the cause kept. Any other exception
				// propagates unchanged.
				throw new PackageManifestException(ex);
			}
		}

		internal static XElement ToXElement(PackageManifest packageManifest)
		{
			var element = new XElement(RootElementName,
				new XAttribute(IdentityAttributeName, packageManifest.Identity),
                new XAttribute(DisplayNameAttributeName, packageManifest.DisplayName),
                new XAttribute(VersionDisplayNameAttributeName, packageManifest.VersionDisplayName),
                new XElement(ContentsElementName, packageManifest.Contents.Select(c => c.ToXElement()).ToArray()),
				new XElement(LaunchScenariosElementName, packageManifest.LaunchScenarios.Select(s => s.ToXElement()).ToArray()),
				new XElement(DeployActionsElementName, packageManifest.DeployActions.Select(a => a.ToXElement()).ToArray()),
				new XElement(DependenciesElementName, packageManifest.Dependencies.Select(d => new XElement(DependencyElementName,
					new XAttribute(DependencyKindAttributeName, d.Kind),
					new XAttribute(DependencySpecificationAttributeName, d.Specification)))));

			// An optional attribute is written only when set, because an absent attribute reads
			// back as null or false.
			if (packageManifest.MinimumServerVersion != null)
				element.Add(new XAttribute(MinimumServerVersionAttributeName, packageManifest.MinimumServerVersion.ToString()));

			// XAttribute stores the bool as "true", which bool.TryParse accepts on reading.
			if (packageManifest.RequiresServerFullTextSupport)
				element.Add(new XAttribute(RequiresServerFullTextSupportAttributeName, packageManifest.RequiresServerFullTextSupport));

			// Written from RangeText and read back through VersionRange.Parse.
			if (packageManifest.RequiredProductVersion != null)
				element.Add(new XAttribute(RequiredProductVersionAttributeName, packageManifest.RequiredProductVersion.RangeText));

			return element;
		}

		/// <summary>
		/// Items for which PackageContentItem.FromXElement returns null are dropped instead of
		/// failing the read.
		/// </summary>
		private static PackageContentItem[] GetContents(XElement element)
		{
			return element.Element(ContentsElementName).Elements()
				.Select(e => PackageContentItem.FromXElement(e))
				.Where(i => i != null)
				.ToArray();
		}

		private static PackageDependency[] GetDependencies(XElement element)
		{
			var dependenciesElement = element.Element(DependenciesElementName);

			if (dependenciesElement == null)
				return Array.Empty<PackageDependency>();

			// A Dependency with a missing or unparsable attribute gives null and is skipped, so
			// one bad entry does not reject the manifest.
			return dependenciesElement.Elements(DependencyElementName)
				.Select(GetPackageDependency)
				.Where(d => d != null)
				.ToArray();
		}

		private static DeployAction[] GetDeployActions(XElement element)
		{
			var actionsElement = element.Element(DeployActionsElementName);

			if (actionsElement == null)
				return Array.Empty<DeployAction>();

			// The results are kept as returned. An exception of a wrapped type from
			// DeployAction.FromXElement fails the whole manifest.
			return actionsElement.Elements(DeployActionElementName)
				.Select(e => DeployAction.FromXElement(e))
				.ToArray();
		}

        /// <summary>
        /// An empty attribute gives an empty string, while a missing attribute gives null.
        /// </summary>
        private static string GetDisplayName(XElement element)
        {
            var displayNameAttribute = element.Attribute(DisplayNameAttributeName);

            if (displayNameAttribute != null)
                return displayNameAttribute.Value;

            return null;
        }

        /// <summary>
        /// A missing attribute and a failed TryParse both return null.
        /// </summary>
        private static ArtifactIdentity GetIdentity(XElement element)
		{
			var identityAttribute = element.Attribute(IdentityAttributeName);

			if (identityAttribute != null && ArtifactIdentity.TryParse(identityAttribute.Value, out var identity))
				return identity;

			return null;
		}

		private static LaunchScenario[] GetLaunchScenarios(XElement element)
		{
			var scenariosElement = element.Element(LaunchScenariosElementName);

			if (scenariosElement == null)
				return Array.Empty<LaunchScenario>();

			// As with deploy actions, an exception of a wrapped type from
			// LaunchScenario.FromXElement fails the whole read.
			return scenariosElement.Elements(LaunchScenarioElementName)
				.Select(e => LaunchScenario.FromXElement(e))
				.ToArray();
		}

		private static Version GetMinimumServerVersion(XElement element)
		{
			var minimumServerVersionAttribute = element.Attribute(MinimumServerVersionAttributeName);

			// An unparsable value such as "abc" gives null, the same as a missing attribute, while
			// "5.2" gives version 5.2.
			if (minimumServerVersionAttribute != null && Version.TryParse(minimumServerVersionAttribute.Value, out var version))
				return version;

			return null;
		}

		private static PackageDependency GetPackageDependency(XElement e)
		{
			var kindAttribute = e.Attribute(DependencyKindAttributeName);
			var specificationAttribute = e.Attribute(DependencySpecificationAttributeName);

			// The && chain short-circuits, so attributes are read only when present. Enum.TryParse
			// also accepts numeric text: Kind="7" parses even with no member of that value, and
			// then the constructor throws ArgumentOutOfRangeException. FromXElement wraps that as
			// a manifest failure instead of skipping the entry.
			if (kindAttribute != null && specificationAttribute != null && Enum.TryParse(kindAttribute.Value, out PackageDependencyKind kind) && ArtifactQuerySpecification.TryParse(specificationAttribute.Value, out var specification))
				return new PackageDependency(kind, specification);

			return null;
		}

        private static VersionRange GetRequiredProductVersion(XElement element)
        {
            var versionRangeAttribute = element.Attribute(RequiredProductVersionAttributeName);

            if (versionRangeAttribute == null)
                return null;

            string versionRange = versionRangeAttribute.Value;

            try
            {
                // A range that fails with one of the three filtered exception types is treated as
                // absent and gives null. Other exceptions reach the filter in FromXElement.
                return VersionRange.Parse(versionRange);
            }
            catch(Exception ex)
                when(ex is ArgumentNullException || ex is FormatException || ex is VersionRangeException)
            {
                return null;
            }
        }

		private static bool GetRequiresServerFullTextSupport(XElement element)
		{
			var requiresServerFullTextSupportAttribute = element.Attribute(RequiresServerFullTextSupportAttributeName);

			// bool.TryParse ignores case and surrounding white space, so "True" reads as true,
			// while "yes" or "1" reads as false.
			if (requiresServerFullTextSupportAttribute != null && bool.TryParse(requiresServerFullTextSupportAttribute.Value, out var value))
				return value;

			return false;
		}

        private static string GetVersionDisplayName(XElement element)
        {
            var versionDisplayNameAttribute = element.Attribute(VersionDisplayNameAttributeName);

            // A missing attribute gives null, which FromXElement replaces with an empty string.
            if (versionDisplayNameAttribute != null)
                return versionDisplayNameAttribute.Value;

            return null;
        }
    }
}
