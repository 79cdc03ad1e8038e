/*
 * Builds HMAC-signed access tokens from the application's credentials. Low-level tokens are
 * stamped with the local clock and created fresh on every call. High-level tokens are stamped with
 * the server time returned by a ping and cached in a static field shared by every instance.
 * GetHighLevelToken reuses that cached token under a lock while it still passes its validity
 * check. RefreshCachedToken replaces the cached token, but only once one exists.
 */
using System;

using Zenrilio.Core.Infrastructure.Time;
using Zenrilio.Core.SyncDomain.Authorization;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.WebSyncClient;
using Zenrilio.SyncCore.COMInterop;

namespace Zenrilio.SyncCore.Common.Security
{
    public class ZenrilioAccessTokenManager
    {
        /// <summary>
        /// Both statics are per process, not per instance, so every manager shares one high-level
        /// token and one lock regardless of which credentials created it.
        /// </summary>
        private static readonly object _syncLock = new object();
        private static ZenrilioAccessToken _activeAccessToken = null;

        private ISyncPublicClient _syncPublicClient;
        private IApplicationData _application;

        public ZenrilioAccessTokenManager(IApplicationData application, ISyncPublicClient syncPublicClient)
        {
            // A missing ZenrilioCredentials is reported as a null "application", because every
            // token built later reads the credentials from it.
            if (application == null || application.ZenrilioCredentials == null)
            {
                throw new ArgumentNullException("application");
            }
            if (syncPublicClient == null)
            {
                throw new ArgumentNullException("syncPublicClient");
            }
            _application = application;
            _syncPublicClient = syncPublicClient;
        }

        /// <summary>
        /// Makes no server call and uses no cache: each call returns a new token stamped with
        /// DateTime.Now.
        /// </summary>
        public ZenrilioAccessToken GetLowLevelToken()
        {
            var token = new ZenrilioAccessToken(ZenrilioAccessTokenType.LowLevelToken, _application.ZenrilioCredentials, DateTime.Now);
            token.HMAC = EncoderMarkII.GenerateHMAC(token.Content);
            return token;
        }

        /// <summary>
        /// Pobranie tokena wysokiego poziomu do uwierzytelniania
        /// </summary>
        /// <param name="useTokenCache">W momencie gdy token jest jeszcze aktualny, użyj tokena z cache, w przeciwnym razie pobierz czas z serwera i wygeneruj nowy</param>
        /// <returns>Token wysokiego poziomu do uwierzytelniania</returns>
        public ZenrilioAccessToken GetHighLevelToken(bool useTokenCache)
        {
            lock (_syncLock)
            {
                // A new token is made when none is cached yet, when IsValid against
                // AzureTime.Local with a margin of 60 returns false, or when the caller passes
                // false. Passing false therefore replaces the token shared by all callers.
                if (_activeAccessToken == null
                    || !_activeAccessToken.IsValid(AzureTime.Local, 60) //60-sekund margines na dostęp do serwera, do pobrania aktualnego czasu
                    || !useTokenCache)
                {
                    // The ping runs inside the lock, so concurrent callers wait for one round trip
                    // instead of each pinging. If Ping throws, the exception propagates and the
                    // cached token stays as it was, because the assignment comes later.
                    DateTime currentServerTime = GetServerDateTime();
                    var token = new ZenrilioAccessToken(ZenrilioAccessTokenType.HighLevelToken, _application.ZenrilioCredentials, currentServerTime);
                    token.HMAC = EncoderMarkII.GenerateHMAC(token.Content);
                    _activeAccessToken = token;
                }
            }
            // Returns either the token just built or the cached token that passed the check.
            return _activeAccessToken;
        }

        /// <summary>
        /// Odśwież token wysokiego poziomu przechowywany w cache
        /// </summary>
        public void RefreshCachedToken()
        {
            // Does nothing before the first high-level token exists. When a token is cached, it is
            // regenerated whether or not it is still valid.
            if (_activeAccessToken != null)
            {
                DateTime currentServerTime = GetServerDateTime();
                var token = new ZenrilioAccessToken(ZenrilioAccessTokenType.HighLevelToken, _application.ZenrilioCredentials, currentServerTime);
                token.HMAC = EncoderMarkII.GenerateHMAC(token.Content);
                _activeAccessToken = token;
            }
        }

        /// <summary>
        /// The server time is whatever Ping returns. No local clock is involved.
        /// </summary>
        private DateTime GetServerDateTime()
        {
            return _syncPublicClient.Ping();
        }
    }
}
