/*
 * Runs the backup Workflow with three arguments: a connection string, the backup file and the log
 * file. With a working connection it must return 0, write a non-empty backup and log compression
 * off plus an end line naming the file. With a connection string that cannot be parsed it must
 * return 1, log the failure with the exception type, and leave no backup file.
 */
using System;
using System.IO;
using Xunit;
using ZenleZa.Quaralix.Backup;
using Zenrilio.Tests.Part005;

namespace Zenrilio.Tests.Part006
{
    public class BackupWorkflowTests
    {
        private static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "Part006-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void Backup_WritesTheFixtureDatabaseToTheFileAndLogsIt()
        {
            var folder = NewFolder();
            var backupFile = Path.Combine(folder, "kopia.bak");
            // The log folder does not exist yet, so Workflow has to create it.
            var logFile = Path.Combine(folder, "log", "backup.log");

            var exitCode = new Workflow(new[] { SqlStandIn.ConnectionString, backupFile, logFile }).Run();

            var log = File.ReadAllText(logFile);
            // The log text is the failure message, so a failed run shows why.
            Assert.True(exitCode == 0, log);
            Assert.True(new FileInfo(backupFile).Length > 0);
            Assert.Contains("kompresja kopii: nie", log);
            Assert.Contains($"do pliku {backupFile} - koniec", log);
        }

        [Fact]
        public void Backup_WithABadConnectionArgumentLogsTheErrorAndReturnsOne()
        {
            var folder = NewFolder();
            var logFile = Path.Combine(folder, "backup.log");

            // "Data Source" without "=" cannot be parsed as a connection string, which yields the
            // logged ArgumentException.
            var exitCode = new Workflow(new[] { "Data Source", Path.Combine(folder, "kopia.bak"), logFile }).Run();

            Assert.Equal(1, exitCode);
            var log = File.ReadAllText(logFile);
            Assert.Contains("Kopia zapasowa nie powiodła się", log);
            Assert.Contains("System.ArgumentException -- ", log);
            Assert.False(File.Exists(Path.Combine(folder, "kopia.bak")));
        }
    }
}
