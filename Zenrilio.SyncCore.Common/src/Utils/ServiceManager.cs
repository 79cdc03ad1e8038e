/*
 * Provides a base class that stops and starts one Windows service on the local machine, whose name
 * each subclass supplies. Stop and Start(ServiceArgs) share StopWindowsService, which polls until
 * the service reports Stopped. When the process runs as an administrator, Start(ServiceArgs) first
 * tries to switch the service's logon account through WMI. It then stops the service and starts it
 * again with arguments built by ServiceArgsBuilder. ServiceStatusesDict holds the status names
 * that polling compares against.
 */
using System;
using System.Configuration;
using System.ServiceProcess;
using System.Globalization;
using System.Threading;
using System.Management;
using System.Security.Principal;
using Zenrilio.SyncCore.Common.ServiceArguments;
using log4net;
using Zenrilio.Core.Infrastructure.ExtensionMethods;

namespace Zenrilio.SyncCore.Common.Utils
{
    public abstract class ServiceStarterBase
    {
        private readonly ILog _log;
        /// <summary>
        /// This field initializer runs on every construction: a missing or non-integer
        /// LogExtendedExceptionInfo setting makes int.Parse throw while any subclass is being
        /// constructed.
        /// </summary>
        private bool _extendedLogging = int.Parse(ConfigurationManager.AppSettings["LogExtendedExceptionInfo"]) != 0;

        protected abstract string ServiceName { get; }

        protected ServiceStarterBase()
        {
            // GetType gives the runtime subclass, so log entries carry the concrete starter's type
            // name.
            _log = LogManager.GetLogger(this.GetType());
        }

        protected ILog Log
        {
            get { return _log; }
        }

        /// <summary>
        /// Stops service
        /// </summary>
        public bool Stop()
        {
            // Returns true once the service reports Stopped; any exception is logged and turns
            // into false. There is no time limit, so a service that never stops keeps this call
            // waiting.
            try
            {
                using (var controller = this.CreateServiceController())
                {
                    this.StopWindowsService(controller);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.LogException(ex, _extendedLogging); // Logowanie wyjatku roszerzone
                Log.Error("Nie można zatrzymać serwisu");
                return false;
            }
        }

        private ServiceController CreateServiceController()
        {
            // "." targets the local machine.
            return new ServiceController { MachineName = ".", ServiceName = this.ServiceName };
        }

        private void StopWindowsService(ServiceController controller)
        {
            // The first status is read before any Refresh; if it is already Stopped, the loop is
            // skipped and no Stop command is sent.
            string status = controller.Status.ToString();
            Log.Info(string.Format(CultureInfo.InvariantCulture, "Obecny status serwisu: {0}", status));
            bool stopSendToInterface = false;
            int iter = 0;
            while (status != ServiceStatusesDict.Stopped)
            {
                Log.Info("Rozpoczecia zatrzymywania serwisu");
                controller.Refresh();
                status = controller.Status.ToString();
                // While a start or stop is pending, or the service does not accept a stop, the
                // loop sleeps 100 ms and polls again without counting toward a resend.
                if (status == ServiceStatusesDict.StartPending
                    || status == ServiceStatusesDict.StopPending
                    || !controller.CanStop)
                {
                    Thread.Sleep(100);
                    continue;
                }

                // The first Stop is sent once and outside any try, so an exception here leaves the
                // method and reaches the caller.
                if (!stopSendToInterface)
                {
                    controller.Stop();
                    stopSendToInterface = true;
                }

                // Counts the non-pending passes after the first Stop. Because iter is checked
                // before it is incremented, the first resend happens on the 102nd such pass and
                // later resends every 101 passes; resend failures are logged and polling
                // continues.
                if (iter > 100)
                {
                    iter = 0;
                    try
                    {
                        controller.Stop();
                    }
                    catch (Exception ex)
                    {
                        Log.LogException(ex, _extendedLogging); // Logowanie wyjatku roszerzone
                        Log.Info("Problem z zatrzymaniem serwisu - ponawiam");
                    }
                }
                iter++;
            }
        }

#pragma warning disable 612
        /// <summary>
        /// Starts a service.
        /// It checks if it was started as an admin and uses the configured username and password to start the service.
        /// </summary>
        public bool Start(ServiceArgs serviceArgs)
        {
            if (serviceArgs == null)
                throw new ArgumentNullException("serviceArgs");

            // Stays true when the process is not an administrator, because no change is tried; the
            // method returns false only when a change was attempted and failed. Exceptions while
            // stopping or starting the service are not caught.
            bool changingLogOnSucceed = true;

            // This also changes the caller's object, so the argument array carries
            // -SyncStartCommand None.
            serviceArgs.SyncStartCommand = SyncStartCommandEnum.None;
            // Builds the WMI object path for the service; for example, a ServiceName of Sync gives
            // Win32_Service.Name='Sync'.
            var name = string.Format(CultureInfo.InvariantCulture, "Win32_Service.Name='{0}'", this.ServiceName);

            using (var controller = this.CreateServiceController())
            {

                try
                {
                    if (this.StartedAsAdmin())
                    { 
                        // Uses WMI Win32_Service.Change; a null argument leaves that setting as it
                        // is, and only the account name and password are changed. A return code
                        // other than 0 means the account was not changed.
                        using (var userController = new ManagementObject(new ManagementPath(name)))
                        {                           
                            changingLogOnSucceed = 0 == Convert.ToUInt32(userController.InvokeMethod("Change", new object[]
                            {
                                null, //DesktopInteract
                                null, //DisplayName
                                null, //ErrorControl
                                null, //LoadOrderGroup
                                null, //LoadOrderGroupDependencies
                                null, //Password
                                serviceArgs.LogOnAsUser ? serviceArgs.WindowsUserName : "LocalSystem", //StartName: "DOMAIN\\User",
                                serviceArgs.LogOnAsUser ? serviceArgs.WindowsUserPass : "", //StartPassword
                                null, //PathName
                                null, //ServiceDependencies
                                null, //ServiceType
                            }), CultureInfo.InvariantCulture);
                        }
                    }
                }
                catch 
                {
                    // Failure to change the account is reported through the return value, yet the
                    // service is still restarted under its current account, as after a non-zero
                    // return code.
                    changingLogOnSucceed = false;
                }
               
                // Runs whether or not the account change succeeded. The service is brought fully
                // to Stopped before it is started with the new arguments, and a changed logon
                // account takes effect only when the service next starts.
                Thread.Sleep(200);
                StopWindowsService(controller);
                var argBuild = new ServiceArgsBuilder();
                var arguments = argBuild.GetArrayFromServiceArgs(serviceArgs);
                controller.Start(arguments);
                Log.Info("Zakończono wywołanie uruchomienia usługi");
                return changingLogOnSucceed;
            }


        }
#pragma warning restore 612
        /// <summary>
        /// Starts a service.
        /// </summary>
        public void Start()
        {
            // Sends a start without arguments and does not wait for the service to reach Running.
            using (var controller = this.CreateServiceController())
            {
                controller.Start();
            }
        }

        private bool StartedAsAdmin()
        {
            // Checks the current process token; under UAC, an unelevated process is not in the
            // Administrators role, so Start(ServiceArgs) skips the account change.
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }

    /// <summary>
    /// These strings must equal the ServiceControllerStatus member names exactly, because polling
    /// compares them with Status.ToString().
    /// </summary>
    public static class ServiceStatusesDict
    {
        public static readonly string ContinuePending = "ContinuePending";
        public static readonly string Paused = "Paused";
        public static readonly string PausePending = "PausePending";
        public static readonly string Running = "Running";
        public static readonly string StartPending = "StartPending";
        public static readonly string Stopped = "Stopped";
        public static readonly string StopPending = "StopPending";
    }
}
