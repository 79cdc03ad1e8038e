using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Ninject;
using Zenrilio.Core.Infrastructure.Dependency;
using Zenrilio.Core.SyncDomain.Authorization;
using Zenrilio.Sync.App;
using Zenrilio.SyncCore.Common;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.ServiceArguments;
using Zenrilio.Tests.Part007App;

namespace Zenrilio.Tests.JobsGT
{
    /// <summary>
    /// The synchronizer for GT as start.sh starts it, over the SQL and web stand-ins: its launch arguments, and its
    /// kernel built in this process as Program.Main and SyncApplication.Run build it.
    /// </summary>
    internal static class GtProgram
    {
        // start.sh's arguments.
        public static readonly string[] Args = { "-params", "-raw", "-product", "GT", "-datasource", "127.0.0.1,14330", "-initialcatalog", "erp",
            "-databaseuserusername", "sa", "-databaseuserpassword", "sa", "-integratedsecurity", "false", "-podmiotname", "Firma demo",
            "--subiektuserpassb64=" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("szef")) };

        /// <summary>
        /// The kernel with the bindings the program makes before its context starts: launch arguments, database
        /// connection, product modules (the GT connector from the folder the installer stand-in reports), credentials
        /// and application data.
        /// </summary>
        public static IKernel Kernel()
        {
            AppRun.ProgramSettings();
            WriteInstalledComponents();
            SyncLaunchArgs launchArgs;
            SyncLaunchCommands commands;
            SyncLaunchArgsHelper.TryReadLaunchArguments(Args, out launchArgs, out commands, true);
            return Kernel(launchArgs, commands);
        }

        /// <summary>
        /// The program's kernel for these launch arguments: the bindings Program and SyncApplication make before the
        /// context starts.
        /// </summary>
        public static IKernel Kernel(SyncLaunchArgs launchArgs, SyncLaunchCommands commands)
        {
            IKernel kernel = new StandardKernel(new SyncAppModule(), new NinjectFuncModule());
            kernel.Bind<SyncLaunchArgs>().ToConstant(launchArgs);
            kernel.Bind<SyncLaunchCommands>().ToConstant(commands);
            kernel.Bind<SqlConnection>().ToConstant(kernel.Get<IDatabaseConnectionCreator>().CreateConnection(launchArgs));
            kernel.Get<IKernelLoader>().LoadProductModules(kernel);
            var credentials = kernel.Get<IZenrilioCredentialsCreator>().CreateCredentials();
            kernel.Bind<ZenrilioCredentials>().ToConstant(credentials);
            kernel.Bind<IApplicationData>().ToConstant(new ApplicationData(launchArgs, credentials));
            return kernel;
        }

        /// <summary>
        /// The installer stand-in (MSI.dll) reports the GT connector's folder from this file beside it, as start.sh
        /// writes it; the database holds the synchronizer's settings row as installed (a deleted website leaves none).
        /// </summary>
        private static void WriteInstalledComponents()
        {
            AppRun.Scalar("INSERT INTO fnx__Zenrilio (mt_SyncState, mt_ApiKey) SELECT 0, '' WHERE NOT EXISTS (SELECT 1 FROM fnx__Zenrilio)");
            string dir = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            File.WriteAllText(Path.Combine(dir, "msi-components.txt"), "{5A15D512-011B-451E-BBC4-0EE4EFE9AF0C} {00000000-0000-0000-0000-00000000A001} "
                + Path.Combine(dir, "Zenrilio.SyncGT.Connector.dll") + "\n");
        }

        /// <summary>Runs the program (Zenrilio.Sync.App.exe in the tests' folder) with Mono in a LocalAppData of its own.</summary>
        public static Process Start(string localAppData, List<string> log, params string[] more)
        {
            WriteInstalledComponents();
            var start = new ProcessStartInfo("mono", string.Join(" ", new[] { typeof(Program).Assembly.Location }.Concat(Args).Concat(more).Select(a => "\"" + a + "\"")))
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            start.EnvironmentVariables["XDG_DATA_HOME"] = localAppData;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            var process = Process.Start(start);
            DataReceivedEventHandler add = (sender, e) => { if (e.Data != null) lock (log) log.Add(e.Data); };
            process.OutputDataReceived += add;
            process.ErrorDataReceived += add;
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>Waits until a log line holds the text; false when the time is up first.</summary>
        public static bool WaitFor(List<string> log, string text, int seconds = 90)
        {
            for (var until = DateTime.Now.AddSeconds(seconds); DateTime.Now < until; Thread.Sleep(200))
                lock (log) if (log.Any(l => l.Contains(text))) return true;
            return false;
        }

        public static List<object[]> Rows(string sql)
        {
            var rows = new List<object[]>();
            using (var connection = new SqlConnection(AppRun.Connection))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
            }
            return rows;
        }
    }
}
