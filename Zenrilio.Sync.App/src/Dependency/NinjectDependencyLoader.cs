/*
 * Chooses and loads the dependency-injection modules for the configured product and turns known
 * loading failures into dedicated exceptions. LoadKernelModulesForProduct resolves
 * ISubiektPasswordGetter from the kernel, builds a ModuleInitializer plus one product-specific
 * module, and loads both. A separate helper creates the single type in an assembly that satisfies
 * IsImplementationOf<T>.
 */
using Zenrilio.Sync.App.CustomExceptions;
using Zenrilio.SyncCore.Common;
using Zenrilio.SyncCore.Common.App;
using Zenrilio.SyncCore.Common.ExtensionMethods;
using Zenrilio.SyncCore.Common.ServiceArguments;
using Ninject;
using Ninject.Modules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenrilio.Sync.App.Dependency
{
    public static class NinjectDependencyLoader
    {
        public static void LoadKernelModulesForProduct(IKernel kernel, SyncLaunchArgs syncLaunchArgs)
        {
            if (kernel == null) throw new ArgumentNullException(nameof(kernel));
            if (syncLaunchArgs == null) throw new ArgumentNullException(nameof(syncLaunchArgs));

            try
            {
                // The getter is resolved before the product check. The kernel therefore needs a
                // binding for it even when ProductEnum.GT is selected and the getter goes unused.
                var passwordGetter = kernel.Get<ISubiektPasswordGetter>();
                var modules = syncLaunchArgs.Product == ProductEnum.GT ? GetModulesForGT(syncLaunchArgs) : GetModulesForNexo(syncLaunchArgs, passwordGetter);
                kernel.Load(modules);
            }
            catch (InvalidOperationException e)
            {
                // Messages are matched by substring in this order, and the first match wins. Any
                // other InvalidOperationException is rethrown with its original stack by the bare
                // throw.
                if (e.Message.Contains("InvalidPassword"))
                {
                    throw new InvalidBossPasswordException("Hasło szefa jest niepoprawne.");
                }
                else if (e.Message.Contains("WorkstationLimitExceeded"))
                {
                    throw new WorkstationLimitExceededException("Przekroczono limit jednocześnie uruchomionych synchronizatorów na jednym podmiocie.");
                }
                else if(e.Message.Contains("Invalid DB version"))
                {
                    throw new InvalidDBVersionException("Wystąpił błąd ładowania konektora. Nieobsługiwana wersja bazy danych.");
                }

                throw;
            }
            catch (MethodAccessException)
            {
                // The original MethodAccessException is replaced by a new one that carries a fixed
                // message.
                throw new MethodAccessException("Nie powiodła się weryfikacja biblioteki konektora.");
            }
        }


        private static NinjectModule[] GetModulesForNexo(SyncLaunchArgs launchArguments, ISubiektPasswordGetter subiektPasswordGetter)
        {
            return new NinjectModule[] { new ModuleInitializer(),
                    new NexoApiModuleInitializer(launchArguments, subiektPasswordGetter) };
        }

        private static NinjectModule[] GetModulesForGT(SyncLaunchArgs launchArguments)
        {
            return new NinjectModule[] { new ModuleInitializer(),
                    new GTApiModuleInitializer(launchArguments) };
        }

        public static T LoadExternalSystemInterfaceImplementation<T>(Assembly externalSystemAssembly) where T : class 
        {
            IList<Type> types = externalSystemAssembly.GetTypes().Where(type => type.IsImplementationOf<T>()).ToList();

            // Exactly one matching type is required; none, or two or more, give null. The match is
            // created through its public parameterless constructor, and the as cast yields null if
            // the instance is not a T.
            if (types == null || types.Count != 1)
                return null;
            return Activator.CreateInstance(types[0]) as T;
        }
    }
}
