/*
 * Checks launcher rules that need no database. VersionRange parsing and containment,
 * PackageManifest reading of package XML and writing it back, LaunchMessage text round trips and
 * key-case handling, and SqlServerProperties' backup-compression rule are each tested on literal
 * inputs. The Manifest sample mixes valid and invalid parts, so one document shows both what is
 * kept and what is dropped. Normalize makes XML comparison ignore attribute order. ReadFormatB
 * checks the header line and hands the rest to LaunchMessageFormatD.Read.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using ZenleZa.Quaralix.ExternalLauncher;
using ZenleZa.Quaralix.ExternalLauncher.Tools;

namespace Zenrilio.Tests.Part005
{
    public class LauncherRulesTests
    {
        [Theory]
        [InlineData("1.2", "1.2.0.0", "1.2.99.5", "1.3")]
        [InlineData("1.2.3, 2", "1.2.3.0", "2.7", "1.2.2.9")]
        [InlineData(" 1.*, 1.5.* ", "1.0", "1.5.2147483647.1", "1.6")]
        [InlineData(", 3.0", "0.0", "3.0.7.1", "3.1")]
        public void VersionRange_BoundsAreInclusiveAndWildcardsFillTheSide(string text, string lowest, string inside, string outside)
        {
            var range = VersionRange.Parse(text);

            Assert.True(range.Contains(Version.Parse(lowest)));
            Assert.True(range.Contains(Version.Parse(inside)));
            Assert.False(range.Contains(Version.Parse(outside)));
            Assert.Equal(text, range.RangeText);
            Assert.False(VersionRange.Parse(text).IsBoundless);
            Assert.True(VersionRange.Parse("").IsBoundless);
        }

        [Fact]
        public void VersionRange_RejectsReversedBoundsAndMalformedText()
        {
            // A range with reversed bounds is well formed, so it throws VersionRangeException.
            // Shape errors throw FormatException: three bounds, five version parts, a non-number,
            // a leading wildcard, and a wildcard followed by more parts.
            Assert.Throws<VersionRangeException>(() => VersionRange.Parse("2.0,1.0"));
            Assert.Throws<FormatException>(() => VersionRange.Parse("1,2,3"));
            Assert.Throws<FormatException>(() => VersionRange.Parse("1.2.3.4.5"));
            Assert.Throws<FormatException>(() => VersionRange.Parse("1.x"));
            Assert.Throws<FormatException>(() => VersionRange.Parse("*.1"));
            Assert.Throws<FormatException>(() => VersionRange.Parse("1.*.3"));
            Assert.Throws<ArgumentNullException>(() => VersionRange.Parse(null));
        }

        /// <summary>
        /// The sample contains parts the reader must drop: an unknown Other element in Contents, a
        /// dependency of unknown kind, and one without a Specification. "Runtime* 4.8" stands for a
        /// name prefix, Runtime, with version 4.8.
        /// </summary>
        private const string Manifest =
            "<Package Identity='Nexo 1.2.3.4' DisplayName='Nexo' VersionDisplayName='1.2' MinimumServerVersion='11.0' RequiresServerFullTextSupport='true' RequiredProductVersion='1.0,2.*'>" +
            "<Contents><File Name='a.dll' Size='10' Time='5'/><Directory Name='bin'><File Name='b.exe' Size='0' Time='0'/></Directory><Other/></Contents>" +
            "<LaunchScenarios><LaunchScenario Name='Start' StartupFile='bin/b.exe'/></LaunchScenarios>" +
            "<DeployActions><DeployAction Kind='Copy' Target='x'/></DeployActions>" +
            "<Dependencies><Dependency Kind='Required' Specification='Runtime* 4.8'/><Dependency Kind='Nonsense' Specification='X'/><Dependency Kind='Optional'/></Dependencies>" +
            "</Package>";

        [Fact]
        public void Manifest_ReadsXmlAndWritesItBack()
        {
            var manifest = PackageManifest.FromXElement(XElement.Parse(Manifest));

            Assert.Equal("Nexo", manifest.Identity.Name);
            Assert.Equal(new Version(1, 2, 3, 4), manifest.Identity.Version);
            // Contents holds only the top-level entries; the directory counts as one item with its
            // file inside it.
            Assert.Equal(new[] { "a.dll", "bin" }, Array.ConvertAll(manifest.Contents, c => c.Name));
            Assert.Equal("bin/b.exe", Assert.Single(manifest.LaunchScenarios).StartupFile);
            var dependency = Assert.Single(manifest.Dependencies);
            Assert.Equal(new PackageDependency(PackageDependencyKind.Required, new ArtifactQuerySpecification("Runtime", new Version(4, 8), true)), dependency);
            // "1.0,2.*" includes 2.5 because the wildcard opens the upper side.
            Assert.True(manifest.RequiredProductVersion.Contains(new Version(2, 5)));
            Assert.True(manifest.RequiresServerFullTextSupport);

            // The written XML must equal the source minus what was dropped. Skip(1).Remove deletes
            // the two invalid dependencies from the expected tree. The final assert shows that
            // reading and writing again reproduces the same text.
            var written = PackageManifestXmlSerialization.ToXElement(manifest);
            var expected = XElement.Parse(Manifest);
            expected.Element("Contents").Element("Other").Remove();
            expected.Element("Dependencies").Elements().Skip(1).Remove();
            Assert.True(XNode.DeepEquals(Normalize(expected), Normalize(written)), written.ToString());
            Assert.Equal(written.ToString(), PackageManifestXmlSerialization.ToXElement(PackageManifest.FromXElement(written)).ToString());
        }

        /// <summary>
        /// Rows: a wrong root name, an identity without a version, no Contents element, two files
        /// in one directory whose names differ only in case, a negative size and a non-numeric
        /// size. Each must raise PackageManifestException specifically; a null from
        /// Record.Exception would also fail IsType.
        /// </summary>
        [Theory]
        [InlineData("<Manifest Identity='Nexo 1.0'><Contents/></Manifest>")]
        [InlineData("<Package Identity='Nexo'><Contents/></Package>")]
        [InlineData("<Package Identity='Nexo 1.0'/>")]
        [InlineData("<Package Identity='Nexo 1.0'><Contents><Directory Name='d'><File Name='a' Size='1' Time='1'/><File Name='A' Size='2' Time='2'/></Directory></Contents></Package>")]
        [InlineData("<Package Identity='Nexo 1.0'><Contents><File Name='a' Size='-1' Time='1'/></Contents></Package>")]
        [InlineData("<Package Identity='Nexo 1.0'><Contents><File Name='a' Size='x' Time='1'/></Contents></Package>")]
        public void Manifest_RejectsInvalidXml(string xml)
        {
            Assert.IsType<PackageManifestException>(Record.Exception(() => PackageManifest.FromXElement(XElement.Parse(xml))));
        }

        /// <summary>
        /// Malformed optional attributes fall back to defaults instead of failing the read. A
        /// non-version becomes null, "yes" is not a boolean and gives false, and a reversed range
        /// becomes null. Absent parts become an empty DisplayName and no launch scenarios.
        /// </summary>
        [Fact]
        public void Manifest_DropsMalformedOptionalParts()
        {
            var manifest = PackageManifest.FromXElement(XElement.Parse(
                "<Package Identity='Nexo 1.0' MinimumServerVersion='x' RequiresServerFullTextSupport='yes' RequiredProductVersion='2,1'><Contents/></Package>"));

            Assert.Null(manifest.MinimumServerVersion);
            Assert.False(manifest.RequiresServerFullTextSupport);
            Assert.Null(manifest.RequiredProductVersion);
            Assert.Equal("", manifest.DisplayName);
            Assert.Empty(manifest.LaunchScenarios);
        }

        private static XElement Normalize(XElement element)
        {
            // The element is rebuilt recursively from its name, its attributes sorted by local
            // name, and its child elements. Text nodes are not carried over, which the manifest,
            // having none, does not need.
            return new XElement(element.Name, element.Attributes().OrderBy(a => a.Name.LocalName), element.Elements().Select(Normalize));
        }

        private static LaunchMessage Message()
        {
            // Every property the round trip compares is set. The password holds quotes, non-ASCII
            // letters and a newline, so the text form has to escape them.
            return new LaunchMessage
            {
                Product = new ArtifactIdentity("Nexo", new Version(1, 2, 3, 4)),
                ProductDatabaseServerName = "127.0.0.1,1433",
                ProductDatabaseName = "Nexo_Demo",
                ProductDatabaseLoginName = "sa",
                ProductDatabaseLoginPassword = "hasło \"ą\"\n",
                ProductDatabaseEncryptedConnection = true,
                BinariesDirectory = "/deployments/Nexo 1.2.3.4",
                DistributionDatabaseIntegratedSecurity = true,
                LaunchScenarioName = "Start"
            };
        }

        /// <summary>
        /// Format B is one header line equal to FormatBHeader, followed by the body that
        /// LaunchMessageFormatD.Read parses. Read returns null when required data are missing.
        /// </summary>
        private static LaunchMessage ReadFormatB(string text)
        {
            using (var reader = new StringReader(text))
            {
                Assert.Equal(LaunchMessage.FormatBHeader, reader.ReadLine());
                return LaunchMessageFormatD.Read(reader);
            }
        }

        [Fact]
        public void LaunchMessage_FormatDRoundTrip()
        {
            var original = Message();

            var read = ReadFormatB(original.ToFormatB());

            // Walks every public property. The ArtifactIdentity property is compared through
            // ToString, the others through Assert.Equal on their values.
            foreach (var property in typeof(LaunchMessage).GetProperties())
                Assert.Equal(property.PropertyType == typeof(ArtifactIdentity) ? original.Product.ToString() : property.GetValue(original),
                    property.PropertyType == typeof(ArtifactIdentity) ? read.Product.ToString() : property.GetValue(read));
        }

        /// <summary>
        /// Rows: an empty JSON array, an object with only Product, and a full message with
        /// BinariesDirectory nulled. Each must read as null instead of throwing.
        /// </summary>
        [Theory]
        [InlineData(null, "[]")]
        [InlineData(null, "{\"Product\": \"Nexo\"}")]
        [InlineData("BinariesDirectory", null)]
        public void LaunchMessage_WithoutNecessaryDataReadsAsNull(string emptied, string json)
        {
            var message = Message();
            if (emptied != null)
                typeof(LaunchMessage).GetProperty(emptied).SetValue(message, null);
            var text = json != null ? LaunchMessage.FormatBHeader + Environment.NewLine + json : message.ToFormatB();

            Assert.Null(ReadFormatB(text));
        }

        [Fact]
        public void LaunchMessage_ReadsKeysWhateverTheirCase()
        {
            // The lowered key must still be found. Flipping integrated security to true proves the
            // value comes from the text. The replacement relies on the writer's exact spacing; if
            // it misses, the assert fails.
            var text = Message().ToFormatB().Replace("\"BinariesDirectory\"", "\"binariesdirectory\"").Replace("\"ProductDatabaseIntegratedSecurity\": false", "\"ProductDatabaseIntegratedSecurity\": true");

            var read = ReadFormatB(text);

            Assert.Equal("/deployments/Nexo 1.2.3.4", read.BinariesDirectory);
            Assert.True(read.ProductDatabaseIntegratedSecurity);
        }

        /// <summary>
        /// Per these rows, version 10.50 and later with Standard or Developer supports compression.
        /// Version 10.0 does not, even on Enterprise, and Express does not, even on 15.0. Leaving
        /// either the version or the edition unset throws InvalidOperationException.
        /// </summary>
        [Theory]
        [InlineData("10.50.1600.1", SqlServerEdition.Standard, true)]
        [InlineData("16.0", SqlServerEdition.Developer, true)]
        [InlineData("10.0.5500", SqlServerEdition.Enterprise, false)]
        [InlineData("15.0", SqlServerEdition.Express, false)]
        public void SqlServerProperties_BackupCompressionNeedsVersionAndEdition(string version, SqlServerEdition edition, bool supported)
        {
            var properties = new SqlServerProperties { ProductVersion = Version.Parse(version), EditionId = edition };

            Assert.Equal(supported, properties.IsBackupCompressionSupported);
            Assert.Throws<InvalidOperationException>(() => new SqlServerProperties { EditionId = edition }.IsBackupCompressionSupported);
            Assert.Throws<InvalidOperationException>(() => new SqlServerProperties { ProductVersion = Version.Parse(version) }.IsBackupCompressionSupported);
        }
    }
}
