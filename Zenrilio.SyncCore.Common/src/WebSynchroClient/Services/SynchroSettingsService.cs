/*
 * Fetches synchronization settings from the public server before login. Each ProcessSettings call
 * opens a short-lived PublicClient on the URL held by the injected proxy and returns its result.
 * Any failure is logged and rethrown, and the client is disposed either way. The service owns the
 * injected proxy, which Dispose disposes.
 */
using System;
using Zenrilio.SyncCore.Common;
using Zenrilio.SyncCore.Common.WebSynchroClient;
using Zenrilio.SyncCore.Common.Interfaces.Services;
using log4net;
using Zenrilio.SyncCore.Common.Exceptions;
using Zenrilio.Core.SyncDomain.DTO.DataTransferObject;
using AutoMapper;
using Zenrilio.Core.Infrastructure.ClientVersion;
using System.Configuration;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.Core.SyncDomain.DTO;

namespace Zenrilio.SyncCore.Common.WebSynchroClient.Services
{
    public class SynchroSettingsService : ISynchroSettingsService, IDisposable
    {
        #region Fields

        /// <summary>
        /// Convert.ToInt32 turns a missing setting into 0, so extended logging is simply off
        /// instead of failing; non-numeric text still throws.
        /// </summary>
        private bool extendedLogging = Convert.ToInt32(ConfigurationManager.AppSettings["LogExtendedExceptionInfo"]) != 0;
        ISynchroInstanceDataService _synchroInstanceDataService;
        private readonly PublicServicesProxyBase _publicProxy;
        private readonly static ILog Log = LogManager.GetLogger(typeof(SynchroSettingsService));
        #endregion

        #region Constructors

        public SynchroSettingsService(
            ISynchroInstanceDataService synchroInstanceDataService,
            PublicServicesProxyBase proxy)
        {
            if (synchroInstanceDataService == null)
                throw new ArgumentNullException("synchroInstanceDataService");

            if (proxy == null)
                throw new ArgumentNullException("proxy");

            _synchroInstanceDataService = synchroInstanceDataService;
            _publicProxy = proxy;

        }

        #endregion

        #region Public methods

        public SyncSettingsDto ProcessSettings(DateTime? lastSyncDate, ClientVersion clientVersion)
        {
            using (var publicProxy = new PublicClient(_publicProxy.PublicServerUrlPath))
            {

                try
                {
                    var settings = publicProxy.GetSyncSettingsBeforeLogin(lastSyncDate, clientVersion);
                    return settings;
                }
                catch (ERPServerException erpEx)
                {
                    // Server-side errors log the full exception only when extended logging is on,
                    // and otherwise only the message; both branches rethrow with the original
                    // stack.
                    if (extendedLogging)
                    {
                        Log.Error("Błąd w dialogu z serwerem.", erpEx);
                    }
                    else
                    {
                        Log.Error("Błąd w dialogu z serwerem. " + erpEx.Message);
                    }
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged with its exception before being rethrown.
                    Log.Error("Błąd podczas pobierania ustawień synchronizacji.", ex);
                    throw;
                }
            }
        }

        #endregion

        #region Dispose pattern

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the proxy passed to the constructor is released; the client created in
        /// ProcessSettings is already disposed by its using block.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_publicProxy != null)
                    _publicProxy.Dispose();
            }
        }

        #endregion
    }
}
