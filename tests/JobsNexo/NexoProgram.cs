using System;
using System.Data.SqlClient;
using System.IO;
using Newtonsoft.Json.Linq;
using Ninject;
using Zenrilio.Core.Infrastructure.Dependency;
using Zenrilio.Core.SyncDomain.Authorization;
using Zenrilio.Sync.App;
using Zenrilio.SyncCore.Common;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.ServiceArguments;
using Zenrilio.Tests.Part007App;

namespace Zenrilio.Tests.JobsNexo
{
    /// <summary>
    /// The synchronizer for Nexo as start.sh starts it: a deployments folder of its own (the deployment the launcher's
    /// package row names, "Nexo 46.1.0.7042", holding a copy of the connector stand-in and its data file), the saved
    /// configuration as the program keeps it (restored afterwards) and the kernel as Program.Main and SyncApplication.Run
    /// build it.
    /// </summary>
    public abstract class NexoProgram : IDisposable
    {
        protected readonly string Deployments = Path.Combine(Path.GetTempPath(), "jobsnexo-" + Guid.NewGuid().ToString("N"));
        private readonly string _config = SyncLaunchArgsHelper.GetPodmiotConfigFilePath(AppRun.ConfigName);
        private readonly byte[] _savedConfig;

        protected NexoProgram()
        {
            _savedConfig = File.Exists(_config) ? File.ReadAllBytes(_config) : null;
            string deployment = Path.Combine(Deployments, "Nexo 46.1.0.7042");
            Directory.CreateDirectory(deployment);
            foreach (string file in Directory.GetFiles(Path.Combine(AppRun.Root, "stubs/NexoConnector/bin/Debug/net48")))
                File.Copy(file, Path.Combine(deployment, Path.GetFileName(file)));
        }

        /// <summary>start.sh's "=" form: a value starting with "/" would be read as a switch.</summary>
        protected string DeploymentsArg => "-nexodeploymentsdirectory=" + Deployments;

        /// <summary>The connector stand-in's data file in the deployment.</summary>
        protected JObject Data() => JObject.Parse(File.ReadAllText(Path.Combine(Deployments, "Nexo 46.1.0.7042", "NexoData.json")));

        /// <summary>
        /// The kernel with the bindings the program makes before its context starts; the boss password comes from the
        /// saved configuration (-config), where the password form leaves it.
        /// </summary>
        protected IKernel Kernel()
        {
            SyncLaunchArgs launchArgs;
            SyncLaunchCommands commands;
            SyncLaunchArgsHelper.TryReadLaunchArguments(AppRun.Args("Nexo", DeploymentsArg), out launchArgs, out commands, true);
            launchArgs.SubiektUserPass = "szef";
            SyncLaunchArgsHelper.SaveLaunchArguments(launchArgs, true);
            SyncLaunchArgsHelper.TryReadLaunchArguments(new[] { "-config", AppRun.ConfigName }, out launchArgs, out commands, true);
            return JobsGT.GtProgram.Kernel(launchArgs, commands);
        }

        public void Dispose()
        {
            if (_savedConfig != null) File.WriteAllBytes(_config, _savedConfig); else File.Delete(_config);
            Directory.Delete(Deployments, true);
        }
    }
}
