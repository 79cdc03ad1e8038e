/*
 * Registers the sync services, web clients and helpers with a Ninject kernel, then builds the
 * static AutoMapper configuration. Load reads WebSyncBaseUrl from the app settings once and passes
 * it as the baseUrl argument to every web client binding, so all of them target the same server.
 * RegisterProfiles runs at the end of Load, after the bindings. It turns a type-load failure
 * during assembly scanning into a single exception that carries every loader message.
 */
using AutoMapper;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.Interfaces.DbOperations;
using Zenrilio.SyncCore.Common.Security;
using Zenrilio.SyncCore.Common.Services;
using Zenrilio.SyncCore.Common.Services.GT;
using Zenrilio.SyncCore.Common.WebSyncClient;
using log4net;
using Ninject;
using Ninject.Modules;
using System;
using System.Configuration;
using System.Reflection;
using System.Text;

namespace Zenrilio.SyncCore.Common
{
    public class ModuleInitializer : NinjectModule
    {
        #region Overrides of NinjectModule

        /// <summary>
        /// Loads the module into the kernel.
        /// </summary>
        public override void Load()
        {
            Bind<ISynchroExportService>().To<SynchroExportService>();
            Bind<ISynchroImportService>().To<SynchroImportService>();
            Bind<ISynchronizationService>().To<SynchronizationService>();

            // This is the only singleton here, so every client resolved from this kernel shares
            // one token manager instance, while the other bindings get a new object per
            // resolution.
            Bind<ZenrilioAccessTokenManager>().ToSelf().InSingletonScope();
            // A missing key yields null, which makes BaseSyncClient throw ArgumentNullException
            // when a client is first resolved, not here.
            var webSyncBaseUrl = ConfigurationManager.AppSettings["WebSyncBaseUrl"];
            Bind<ISyncPublicClient>().To<SyncPublicClient>().WithConstructorArgument("baseUrl", webSyncBaseUrl);
            Bind<ISyncHighLevelClient>().To<SyncHighLevelClient>().WithConstructorArgument("baseUrl", webSyncBaseUrl);
            Bind<IWebSyncExportClient>().To<WebSyncExportClient>()
                                        .WithConstructorArgument("baseUrl", webSyncBaseUrl);
            Bind<ISyncDataClient>().To<SyncDataClient>().WithConstructorArgument("baseUrl", webSyncBaseUrl);
            Bind<IUserAgentHelper>().To<UserAgentHelper>();
            Bind<IDirectAPI>().To<GTDirectAPI>();
            Bind<IDbOperationManager>().To<DbOperationManager>();
            RegisterProfiles();
        }

        /// <summary>
        /// Builds the static AutoMapper configuration from every type in this assembly that derives
        /// directly from Profile; each one needs a public parameterless constructor.
        /// </summary>
        public void RegisterProfiles()
        {
            var thisAssembly = Assembly.GetExecutingAssembly();
            try
            {
                var profiles = new System.Collections.Generic.List<Profile>();
                foreach (Type type in thisAssembly.GetTypes())
                {
                    // Only direct subclasses match; a class deriving from another profile class is
                    // skipped.
                    if (type.BaseType == typeof(Profile))
                    {
                        profiles.Add((Profile)Activator.CreateInstance(type));
                    }
                }
                // AutoMapper 8 builds the static configuration once, from all profiles together.
                Mapper.Reset();
                Mapper.Initialize(cfg => profiles.ForEach(cfg.AddProfile));
            }
            catch (ReflectionTypeLoadException ex)
            {
                // GetTypes fails as a whole if any type can't load. Each loader exception's
                // message, plus its file name and fusion log when present, is gathered into one
                // text, with a blank line after each entry.
                var sb = new StringBuilder();
                foreach (Exception exSub in ex.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                    var exFileNotFoundException = exSub as System.IO.FileNotFoundException;
                    if (exFileNotFoundException != null)
                    {
                        if (!string.IsNullOrEmpty(exFileNotFoundException.FileName))
                        {
                            sb.AppendLine("File Name:");
                            sb.AppendLine(exFileNotFoundException.FileName);
                        }
                        if (!string.IsNullOrEmpty(exFileNotFoundException.FusionLog))
                        {
                            sb.AppendLine("Fusion Log:");
                            sb.AppendLine(exFileNotFoundException.FusionLog);
                        }
                    }
                    sb.AppendLine();
                }
                // The original exception stays as the inner exception; exceptions other than
                // ReflectionTypeLoadException are not caught here.
                throw new Exception(sb.ToString(), ex);
            }
        }

        #endregion
    }
}
