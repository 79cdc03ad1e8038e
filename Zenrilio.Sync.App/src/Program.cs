/*
 * Entry point that parses the command-line arguments and builds a Ninject kernel with the parsed
 * values bound as constants. It then either resets the saved update configurations or resolves and
 * runs the sync application. The server address from configuration is checked before the
 * application runs. Any exception from that check or from the run is logged, and a message box is
 * shown only for exceptions flagged for the user.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using Zenrilio.Core.Infrastructure;
using Zenrilio.Core.Infrastructure.Dependency;
using Zenrilio.Core.Infrastructure.ExtensionMethods;
using Zenrilio.Sync.App.CustomExceptions;
using Zenrilio.Sync.App.Properties;
using log4net;
using Ninject;
using Zenrilio.SyncCore.Common.Services;
using Zenrilio.SyncCore.Common.ServiceArguments;
using Zenrilio.Sync.App.AutoUpdate;

namespace Zenrilio.Sync.App
{
    /// <summary>
    /// Punkt wejściowy aplikacji
    /// </summary>
    public static class Program
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (Program));

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Przechwyca nieznany wyjątek, pokazuje użytkownikowi pewne informacje i loguje go po to by uniknąć nieznanego zakończenia procesu.")]
        [STAThread]
        public static void Main(string[] args)
        {
            if (args == null) throw new ArgumentNullException("args");

            ISyncAppSettingsService appSettings = new SyncAppSettingsService();

            SyncLaunchArgs launchArgs;
            SyncLaunchCommands launchCommands;
            // Extended logging comes from app settings that are read before the kernel exists; if
            // the arguments cannot be parsed, the user sees an error and the process ends without
            // building the kernel.
            if (!SyncLaunchArgsHelper.TryReadLaunchArguments(args, out launchArgs, out launchCommands, appSettings.ExtendedLogging))
            {
                ShowMessageBoxError(Resources.Program_AppHasToBeRunWithCommandLineArguments);
                return;
            }

            using (var kernel = CreateKernel())
            {
                // Binding the parsed values as constants lets every resolved service receive the
                // same instances.
                kernel.Bind<SyncLaunchArgs>().ToConstant(launchArgs);
                kernel.Bind<SyncLaunchCommands>().ToConstant(launchCommands);

                // The reset command only clears saved configurations and exits, so no application
                // is created and the server address is never checked.
                if (launchCommands.Reset)
                {
                    kernel.Get<IAutoUpdateHelper>().ResetSavedConfigurations();
                    return;
                }

                using (var app = kernel.Get<ISyncApplication>())
                {
                    try
                    {
                        // Validation runs inside the try so that its SyncAppException reaches the
                        // handler below and is shown to the user.
                        ValidateServerAddress();

                        app.Run();
                    }
                    catch (Exception exception)
                    {
                        // Every exception is logged, but only those marked for the user produce a
                        // message box.
                        ShowMessageBoxErrorToUserIfHeShouldBeInformed(exception);
                        Log.LogException(exception, appSettings.ExtendedLogging);
                    }
                }
            }
        }

        private static IKernel CreateKernel()
        {
            return new StandardKernel(new SyncAppModule(), new NinjectFuncModule());
        }

        private static void ShowMessageBoxErrorToUserIfHeShouldBeInformed(Exception e)
        {
            if (UserShouldBeInformedAboutTheException(e))
            {
                ShowMessageBoxError(e.Message);
            }
        }

        private static bool UserShouldBeInformedAboutTheException(Exception e)
        {
            var syncException = e as SyncAppException;
            // A non-SyncAppException, such as InvalidOperationException, casts to null and yields
            // false, so it is only logged.
            return syncException != null && syncException.ShowErrorInfoToUser == ShowErrorInfoToUser.Always;
        }

        private static void ShowMessageBoxError([Localizable(true)]string text)
        {
            RtlAwareMessageBox.Show(text, Resources.MessageBox_Caption_SyncApp, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static void ValidateServerAddress()
        {
            Uri webUrlUri;
            // Accepts only an absolute HTTPS URL: a missing key gives null and fails TryCreate,
            // while an absolute http address parses but fails the scheme check.
            if (!Uri.TryCreate(ConfigurationManager.AppSettings["WebSyncBaseUrl"], UriKind.Absolute, out webUrlUri)
                  || webUrlUri.Scheme != Uri.UriSchemeHttps)
            {
                throw new SyncAppException(@"Niepoprawny adres serwera torrorex. Skontaktuj się z administratorem systemu.", ShowErrorInfoToUser.Always);
            }
        }
    }
}
