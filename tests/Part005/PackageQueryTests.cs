/*
 * Tests package lookup against rows in InsLauncher.Packages on the SQL Server named by SqlStandIn.
 * xUnit builds a new instance for each test, so each test gets its own random name in _name.
 * AddPackage inserts rows under that name, and Dispose deletes every row whose name carries the
 * random part. GetLaunchMessage must pick the newest package whose manifest parses.
 * SqlDatabasePackageSource.Query must match names by prefix and versions exactly, honouring the
 * requested scope.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Xunit;
using ZenleZa.Quaralix.ExternalLauncher;

namespace Zenrilio.Tests.Part005
{
    /// <summary>The package query over SQL, on rows of InsLauncher.Packages that each test adds to the stand-in and removes.</summary>
    public class PackageQueryTests : IDisposable
    {
        /// <summary>
        /// "P5_" followed by 8 hex characters. Since '_' is a LIKE wildcard, Dispose builds its
        /// pattern from the hex part alone.
        /// </summary>
        private readonly string _name = "P5_" + Guid.NewGuid().ToString("N").Substring(0, 8);

        private void AddPackage(string name, Version version, string manifest)
        {
            using (var connection = new SqlConnection(SqlStandIn.ConnectionString))
            using (var command = new SqlCommand("INSERT INTO InsLauncher.Packages (Name, VersionMajor, VersionMinor, VersionBuild, VersionRevision, Contents, Manifest, LocalId) " +
                "VALUES (@Name, @Major, @Minor, @Build, @Revision, @Contents, @Manifest, @LocalId)", connection))
            {
                command.Parameters.AddWithValue("@Name", name);
                command.Parameters.AddWithValue("@Major", version.Major);
                command.Parameters.AddWithValue("@Minor", version.Minor);
                command.Parameters.AddWithValue("@Build", version.Build);
                command.Parameters.AddWithValue("@Revision", version.Revision);
                command.Parameters.AddWithValue("@Contents", new byte[] { 1, 2, 3 });
                command.Parameters.AddWithValue("@Manifest", manifest);
                command.Parameters.AddWithValue("@LocalId", Guid.NewGuid());
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        private static string Manifest(string identity)
        {
            // The identity is placed in the attribute unescaped, which works for these generated
            // names. The manifest lists one 3-byte file and a Start scenario whose startup file
            // the launch message must point to.
            return $"<Package Identity='{identity}'><Contents><File Name='InsERT.Moria.Torrorex.Connector.dll' Size='3' Time='0'/></Contents>" +
                "<LaunchScenarios><LaunchScenario Name='Start' StartupFile='Nexo.exe'/></LaunchScenarios></Package>";
        }

        public void Dispose()
        {
            using (var connection = new SqlConnection(SqlStandIn.ConnectionString))
            using (var command = new SqlCommand("DELETE FROM InsLauncher.Packages WHERE Name LIKE @Name", connection))
            {
                // "P5%" + hex + "%" matches both the "P5_…" rows and the "P5X…" row, whatever
                // their suffix.
                command.Parameters.AddWithValue("@Name", "P5%" + _name.Substring(3) + "%");
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void GetLaunchMessage_PointsAtTheDeploymentOfTheNewestReadablePackage()
        {
            AddPackage(_name, new Version(1, 0, 0, 0), Manifest(_name + " 1.0.0.0"));
            AddPackage(_name, new Version(2, 0, 0, 0), Manifest(_name + " 2.0.0.0"));
            AddPackage(_name, new Version(3, 0, 0, 0), "<Package");
            var deployments = Path.Combine(Path.GetTempPath(), "Part005-deployments");

            var message = ExternalWorkflow.GetLaunchMessage(_name, SqlStandIn.ConnectionString, deployments);

            Assert.Equal(_name + " 2.0.0.0", message.Product.ToString());
            Assert.Equal(Path.Combine(deployments, _name + " 2.0.0.0"), message.BinariesDirectory);
            Assert.Equal(Path.Combine(deployments, _name + " 2.0.0.0", "Nexo.exe"), message.StartupFile);
            Assert.Equal(new SqlConnectionStringBuilder(SqlStandIn.ConnectionString).DataSource, message.ProductDatabaseServerName);
            Assert.True(message.HasNecessaryData);
            // A name with no rows throws PackageException instead of returning null.
            Assert.Throws<PackageException>(() => ExternalWorkflow.GetLaunchMessage(_name + "X", SqlStandIn.ConnectionString, deployments));
        }

        [Fact]
        public void Query_MatchesNamePrefixLiterallyAndVersionExactly()
        {
            var connectionString = SqlStandIn.ConnectionString;
            // The source is given a factory for Microsoft.Data.SqlClient connections, while the
            // rows are inserted through System.Data.SqlClient; both use the same connection
            // string.
            var source = new SqlDatabasePackageSource(() => new Microsoft.Data.SqlClient.SqlConnection(connectionString), null);
            AddPackage(_name + "_a", new Version(1, 2, 3, 4), Manifest(_name + "_a 1.2.3.4"));
            AddPackage(_name + "_b", new Version(1, 2, 3, 5), "");
            // This row shares the random part but starts with "P5X", so it must stay out of the
            // prefix results.
            AddPackage("P5X" + _name.Substring(3), new Version(1, 2, 3, 4), Manifest("P5X 1.2.3.4"));

            // A null version with the prefix flag set lists every name starting with the prefix.
            // The _b row, whose manifest is empty, is still listed but with a null Manifest.
            var byPrefix = source.Query(new ArtifactQuerySpecification(_name + "_", null, true), PackageQueryScope.PackageLocalId).ToList();
            // The IdentityOnly scope still reports Size (the 3 content bytes) but leaves Manifest
            // null.
            var byVersion = source.Query(new ArtifactQuerySpecification(_name + "_a", new Version(1, 2, 3, 4), false), PackageQueryScope.IdentityOnly).Single();

            Assert.Equal(new[] { _name + "_a 1.2.3.4", _name + "_b 1.2.3.5" }, byPrefix.Select(r => r.Identity.ToString()).OrderBy(n => n));
            Assert.NotNull(byPrefix.Single(r => r.Identity.Name.EndsWith("_a")).Package);
            Assert.Null(byPrefix.Single(r => r.Identity.Name.EndsWith("_b")).Manifest);
            Assert.Equal(3, byVersion.Size);
            Assert.Null(byVersion.Manifest);
            Assert.Empty(source.Query(new ArtifactQuerySpecification(_name + "_a", new Version(1, 2, 3), false), PackageQueryScope.IdentityOnly));
        }
    }
}
