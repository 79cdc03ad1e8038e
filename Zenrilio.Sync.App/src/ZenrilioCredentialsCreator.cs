/*
 * Builds authorization credentials by pairing an API key with the local machine name. The key
 * comes from an IProductDBApi that is resolved from the Ninject kernel at call time and queried
 * with the launch arguments' connection string. Any failure is wrapped with its original message
 * and is always shown to the user.
 */
using Zenrilio.Core.SyncDomain.Authorization;
using Zenrilio.SyncCore.Common.ServiceArguments;
using Zenrilio.Sync.App.CustomExceptions;
using Zenrilio.SyncCore.Common.Interfaces;
using Ninject;
using System;
using System.Globalization;

namespace Zenrilio.Sync.App {
    public sealed class ZenrilioCredentialsCreator : IZenrilioCredentialsCreator {
        private readonly SyncLaunchArgs _syncLaunchArgs;
        private readonly IKernel _kernel;

        public ZenrilioCredentialsCreator(SyncLaunchArgs syncLaunchArgs, IKernel kernel) {
            if (syncLaunchArgs == null) {
                throw new ArgumentNullException("syncLaunchArgs");
            }
            if (kernel == null) {
                throw new ArgumentNullException("kernel");
            }

            _syncLaunchArgs = syncLaunchArgs;
            _kernel = kernel;
        }

        public ZenrilioCredentials CreateCredentials() {
            try {
                return new ZenrilioCredentials(GetApiKey(), Environment.MachineName);
            } catch (Exception exception) {
                throw new CannotCreateZenrilioCredentialsException(string.Format(CultureInfo.InvariantCulture, "Nie można pobrać danych autoryzujących. Powód: {0}", exception.Message), ShowErrorInfoToUser.Always, exception);
            }
        }

        private string GetApiKey() {
            // The service is resolved on every call, so its lifetime is decided by the kernel
            // binding.
            return _kernel.Get<IProductDBApi>().GetApiKey(_syncLaunchArgs.GetConnectionString());
        }
    }
}
