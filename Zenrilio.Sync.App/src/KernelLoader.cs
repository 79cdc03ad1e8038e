/*
 * Loads the product-specific Ninject modules into a kernel, first making sure a boss password is
 * available when the product is Subiekt. LoadProductModules is the entry point. It delegates to a
 * private loop that asks the injected password getter for a password, tries
 * NinjectDependencyLoader, and repeats on InvalidBossPasswordException until loading succeeds or
 * the getter throws. Four known failures (a cancelled prompt, the workstation limit, the database
 * version and method access) are rethrown as CannotLoadKernelException, and any other exception
 * passes through unchanged. The launch arguments object is shared with the getter, which can
 * change its password and saves it between attempts.
 */
namespace Zenrilio.Sync.App
{
    using System;
    using System.Globalization;

    using log4net;
    using Ninject;

    using Zenrilio.Sync.App.CustomExceptions;
    using Zenrilio.Sync.App.Dependency;
    using Zenrilio.SyncCore.Common.App;
    using Zenrilio.SyncCore.Common.ServiceArguments;

    public sealed class KernelLoader : IKernelLoader
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SyncApplication));

        private readonly ISubiektPasswordGetter _subiektPasswordGetter;
        private readonly SyncLaunchArgs _syncLaunchArgs;
        
        /// <summary>
        /// Both dependencies are required, so a null one fails here at construction instead of on
        /// the first load.
        /// </summary>
        public KernelLoader(SyncLaunchArgs syncLaunchArgs, ISubiektPasswordGetter subiektPasswordGetter)
        {
            if (syncLaunchArgs == null)
            {
                throw new ArgumentNullException("syncLaunchArgs");
            }
            if (subiektPasswordGetter == null)
            {
                throw new ArgumentNullException("subiektPasswordGetter");
            }

            _syncLaunchArgs = syncLaunchArgs;
            _subiektPasswordGetter = subiektPasswordGetter;
        }

        public void LoadProductModules(IKernel kernel)
        {
            if (kernel == null )
            {
                throw new ArgumentNullException("kernel");
            }
            if (_syncLaunchArgs == null)
            {
                throw new ArgumentNullException("syncLaunchArgs");
            }

            Log.WarnFormat(CultureInfo.InvariantCulture, "Ładowanie modułów kernela dla produktu {0}", _syncLaunchArgs.Product.ToString());
            try
            {
                LoadKernelModulesForProduct(kernel, _syncLaunchArgs);
            }
            catch (CancelledBossPasswordException)
            {
                // The user is never shown this one because SubiektPasswordGetter already displays
                // its own message box before it throws the cancellation exception, so a second
                // dialog would repeat it.
                throw new CannotLoadKernelException("Wystąpił błąd przy ładowaniu kernela: anulowano wprowadzanie hasła szefa.", ShowErrorInfoToUser.Never);
            }
            catch (WorkstationLimitExceededException e)
            {
                // The other three mapped failures keep the inner exception and its message, and
                // they are always shown to the user.
                throw new CannotLoadKernelException(
                    string.Format(CultureInfo.InvariantCulture, "Wystąpił błąd przy ładowaniu kernela: {0}", e.Message),
                    ShowErrorInfoToUser.Always, e);
            }
            catch (InvalidDBVersionException e)
            {
                throw new CannotLoadKernelException(
                    string.Format(CultureInfo.InvariantCulture, "Wystąpił błąd przy ładowaniu kernela: {0}", e.Message),
                    ShowErrorInfoToUser.Always, e);
            }
            catch (MethodAccessException e)
            {
                throw new CannotLoadKernelException(
                    string.Format(CultureInfo.InvariantCulture, "Wystąpił błąd przy ładowaniu kernela: {0}", e.Message),
                    ShowErrorInfoToUser.Always, e);
            }
        }

        /// <summary>
        /// Returns the same kernel it received. Only Subiekt goes through the password retry loop;
        /// every other product loads once and any exception propagates.
        /// </summary>
        private IKernel LoadKernelModulesForProduct(IKernel kernel, SyncLaunchArgs syncLaunchArgs)
        {
            // hasło może być przekazane w linii komend, wtedy nie pytamy się użytkownika
            bool passwordFeedIsOK = true;
            // isFirstTime decides whether a failed attempt is reported to the getter as coming
            // after a wrong password. With a password from the command line, the first failure
            // calls the getter with false and every later failure with true. With no password, the
            // getter is called with false before loading, so even the first failure passes true.
            bool isFirstTime = true;
            if (syncLaunchArgs.Product == ProductEnum.Subiekt)
            {
                do
                {
                    try
                    {
                        // An empty password means none was supplied, so the getter is asked for
                        // one before loading. In single-user mode it clears the password instead
                        // of prompting.
                        if (string.IsNullOrEmpty(syncLaunchArgs.SubiektUserPass))
                        {
                            isFirstTime = false;
                            _subiektPasswordGetter.GetSubiektUserPassword(syncLaunchArgs, false);
                        }
                        NinjectDependencyLoader.LoadKernelModulesForProduct(kernel, syncLaunchArgs);
                        passwordFeedIsOK = true;
                    }
                    catch (InvalidBossPasswordException)
                    {
                        // If the getter throws here because the user cancelled, the finally block
                        // still runs and the exception leaves the loop for LoadProductModules to
                        // wrap.
                        _subiektPasswordGetter.GetSubiektUserPassword(syncLaunchArgs, !isFirstTime);
                        passwordFeedIsOK = false;
                    }
                    finally
                    {
                        isFirstTime = false;
                    }
                } 
                while (passwordFeedIsOK == false);
            }
            else
            {
                NinjectDependencyLoader.LoadKernelModulesForProduct(kernel, syncLaunchArgs);
            }
            return kernel;
        }
    }
}
