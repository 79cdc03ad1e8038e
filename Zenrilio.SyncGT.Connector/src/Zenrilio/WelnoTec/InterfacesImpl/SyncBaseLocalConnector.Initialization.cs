/*
 * Sets up the connector before its other members are used. Initialize first compares this assembly
 * with the calling assembly through SecurityVerifier.PublicKeysEqual and throws
 * MethodAccessException if that check fails. It then stores the service arguments, the local
 * database and the client symbol prefix in fields that the order and newsletter code read. It also
 * sets the static flag that those methods pass to VerifyAccess. Because the flag is static, one
 * successful Initialize on any instance lets every instance pass that check.
 */
using System;
using System.Reflection;
using System.Management;
using System.Runtime.CompilerServices;
using log4net;

using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.WelnoTec.ExtensionMethods;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalConnector : ISyncBaseLocalConnector, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SyncBaseLocalConnector));
        private static bool _initializationPassed = false;

        private ISyncBaseLocalDB _localDB = null;
        private ServiceArgsDtoAPI _serviceArgs = null;
        private string normalPrefix;

        /// <summary>
        /// NoInlining keeps this method in its own stack frame, so Assembly.GetCallingAssembly
        /// reports the real caller instead of the caller's caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(ServiceArgsDtoAPI serviceArgs, ISyncBaseLocalDB localDB, string normalKhSymbolPrefix, string oneTimeKhSymbolPrefix)
        {
            if (!Zenrilio.SyncGT.Connector.Security.SecurityVerifier.PublicKeysEqual(Assembly.GetExecutingAssembly(), Assembly.GetCallingAssembly()))
                throw new MethodAccessException("Caller verification failed");

            Log.Info("Weryfikacja zakończona sukcesem");
            Log.Info(Assembly.GetExecutingAssembly().FullName);
            Log.Info(Assembly.GetCallingAssembly().FullName);
            
            _serviceArgs = serviceArgs;
            _initializationPassed = true;

            _localDB = localDB;

            normalPrefix = normalKhSymbolPrefix;
            // A null or empty prefix falls back to "VEN_", so normalPrefix is never empty after
            // Initialize.
            if (String.IsNullOrEmpty(normalPrefix)) 
                normalPrefix = "VEN_";
        }

        public void Dispose()
        {
        }
    }
}
