using System;
using System.Diagnostics;
using System.IO;
using Xunit;
using Zenrilio.Core.Infrastructure.ClientVersion;
using Zenrilio.SyncCore.Common.Services.GT;
using Zenrilio.SyncCore.Common.Services.Nexo;
using Zenrilio.Tests.Part007App;

namespace Zenrilio.Tests.SqlServerStandIn
{
    /// <summary>
    /// Starts the SQL Server stand-in through stubs/SqlServer/start.sh (which returns at once when it already runs) and
    /// leaves it running for the other tests. ZENRILIO_SQL overrides the connection string.
    /// </summary>
    public sealed class SqlServerFixture
    {
        /// <summary>
        /// ZENRILIO_SQL replaces the whole string; the default gives up connecting after 5 seconds.
        /// </summary>
        public readonly string ConnectionString = Environment.GetEnvironmentVariable("ZENRILIO_SQL")
            ?? "Data Source=127.0.0.1,14330;Initial Catalog=erp;User ID=sa;Password=sa;Encrypt=False;Connect Timeout=5";

        public SqlServerFixture()
        {
            var dir = Path.GetDirectoryName(new Uri(typeof(SqlServerFixture).Assembly.CodeBase).LocalPath);
            while (!File.Exists(Path.Combine(dir, "stubs", "SqlServer", "start.sh"))) dir = Path.GetDirectoryName(dir);
            var p = Process.Start(new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Path.Combine(dir, "stubs", "SqlServer"), UseShellExecute = false, RedirectStandardOutput = true });
            // Output is read to its end before WaitForExit, so a full redirected pipe cannot block
            // the script while this waits.
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            // A nonzero exit fails the fixture and so every test of the class, with the script's
            // output as the message.
            if (p.ExitCode != 0) throw new InvalidOperationException(output);
        }
    }

    /// <summary>The desktop application's version as the synchronizer reads it from the ERP database at start (002).</summary>
    public class ProductDBApiTests : IClassFixture<SqlServerFixture>
    {
        private readonly SqlServerFixture _sql;

        public ProductDBApiTests(SqlServerFixture sql)
        {
            _sql = sql;
        }

        [Fact]
        public void GT_VersionComesFromTheDatabasePropertyAndStaysGTWithoutTheInsPdmMark()
        {
            var version = new GTProductDBApi().GetDesktopApplicationVersion(_sql.ConnectionString);

            Assert.Equal(new Version(1, 4700), version.Version);
            Assert.Equal(ClientType.InsertGT, version.ClientType);
        }

        [Fact]
        public void Nexo_VersionIsBuiltFromTheLaunchersInstalledProduct()
        {
            var version = new NexoProductDBApi().GetDesktopApplicationVersion(_sql.ConnectionString);

            Assert.Equal(new Version(46, 1, 0, 7042), version.Version);
            Assert.Equal(ClientType.InsertNexo, version.ClientType);
        }

        /// <summary>The settings row as installed, before any key was saved (NULL), gives an empty key (GT and Nexo).</summary>
        [Fact]
        public void ANullStoredKeyReadsAsEmpty()
        {
            // Adds a settings row only when the table is empty, so the reads below find one.
            AppRun.Scalar("INSERT INTO fnx__Zenrilio (mt_SyncState, mt_ApiKey) SELECT 0, '' WHERE NOT EXISTS (SELECT 1 FROM fnx__Zenrilio)");
            // The current keys are kept so the finally block can write them back.
            var gtKey = AppRun.Scalar("SELECT mt_ApiKey FROM fnx__Zenrilio");
            var nexoKey = AppRun.Scalar("SELECT ApiKey FROM ModelDanychContainer.Torrorex_UstawieniaSynchronizacji");
            try
            {
                AppRun.Scalar("UPDATE fnx__Zenrilio SET mt_ApiKey = NULL; UPDATE ModelDanychContainer.Torrorex_UstawieniaSynchronizacji SET ApiKey = NULL");
                Assert.Equal(string.Empty, new GTProductDBApi().GetApiKey(_sql.ConnectionString));
                Assert.Equal(string.Empty, new NexoProductDBApi().GetApiKey(_sql.ConnectionString));
            }
            finally
            {
                // Runs even when an assertion fails, so later tests see the keys as they were.
                AppRun.Scalar("UPDATE fnx__Zenrilio SET mt_ApiKey = @p0; UPDATE ModelDanychContainer.Torrorex_UstawieniaSynchronizacji SET ApiKey = @p1", gtKey, nexoKey);
            }
        }
    }
}
