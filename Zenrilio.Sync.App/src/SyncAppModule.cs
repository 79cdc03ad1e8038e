/*
 * Registers the application's Ninject bindings. The settings service and the notifications object
 * are singletons, so every consumer shares one instance. The other bindings use Ninject's default
 * transient scope and get a new instance per request.
 */
namespace Zenrilio.Sync.App
{
    using System.Configuration;
    using Ninject.Modules;
    using Ninject.Parameters;

    using Zenrilio.Sync.App.AutoUpdate;
    using Zenrilio.Sync.App.Locking;
    using Zenrilio.SyncCore.Common.WebSyncClient;
    using Zenrilio.SyncCore.Common.Services;

    public sealed class SyncAppModule : NinjectModule
    {
        public override void Load()
        {
            Bind<ISyncAppSettingsService>().To<SyncAppSettingsService>().InSingletonScope();
            Bind<ISubiektPasswordGetter>().To<SubiektPasswordGetter>();
            Bind<IApplication>().To<Application>();
            Bind<IPodmiotSpecificMessages>().To<PodmiotSpecificMessages>();
            Bind<IKernelLoader>().To<KernelLoader>();
            // This user-agent binding applies only when the helper is injected into UpdateChecker.
            Bind<IUserAgentHelper>().To<UpdateUserAgentHelper>().WhenInjectedInto<UpdateChecker>();
            // Read once when the module loads. A missing key yields null, which is passed
            // unchanged to UpdateChecker's baseUrl parameter.
            string webSyncBaseUrl = ConfigurationManager.AppSettings["WebSyncBaseUrl"];

            Bind<IUpdateChecker>().To<UpdateChecker>().WithConstructorArgument("baseUrl", webSyncBaseUrl);
            Bind<ISyncAppUpdater>().To<SyncAppUpdater>();
            Bind<IAutoUpdateHelper>().To<AutoUpdateHelper>();
            Bind<ISyncApplicationVersion>().To<SyncApplicationVersion>();

            Bind<IDatabaseConnectionCreator>().To<DatabaseConnectionCreator>();
            Bind<IZenrilioCredentialsCreator>().To<ZenrilioCredentialsCreator>();

            Bind<ISyncApplication>().To<SyncApplication>();
            Bind<ISqlLockManager>().To<SqlLockManager>();
            // A single shared instance means handlers attached to its events fire for the same
            // messages that instance filters.
            Bind<IZenrilioSyncApplicationNotifications>().To<ZenrilioSyncApplicationNotifications>().InSingletonScope();
        }
    }
}
