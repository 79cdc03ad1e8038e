/*
 * Adds an Authorization header to each RestSharp request, taking the token from the access token
 * manager it wraps. The token type fixed at construction decides whether the low-level or the
 * high-level token is fetched.
 */
using System;

using Zenrilio.Core.SyncDomain.Authorization;

using RestSharp;
using RestSharp.Authenticators;

namespace Zenrilio.SyncCore.Common.Security
{
    public class ZenrilioAuthenticator : IAuthenticator
    {
        private ZenrilioAccessTokenManager _accessTokenManager;
        private ZenrilioAccessTokenType _type;
        /// <summary>
        /// Passed only to GetHighLevelToken; low-level token requests ignore it.
        /// </summary>
        private bool _useTokenCache;

        public ZenrilioAuthenticator(ZenrilioAccessTokenManager accessTokenManager, ZenrilioAccessTokenType type, bool useTokenCache = true)
        {
            if (accessTokenManager == null)
            {
                throw new ArgumentNullException("accessTokenManager");
            }
            _accessTokenManager = accessTokenManager;
            _type = type;
            _useTokenCache = useTokenCache;
        }

        public void Authenticate(IRestClient client, IRestRequest request)
        {

            // Every request is signed again; high-level tokens may come from the shared cache,
            // depending on _useTokenCache.
            var token = _type == ZenrilioAccessTokenType.LowLevelToken ? _accessTokenManager.GetLowLevelToken() : _accessTokenManager.GetHighLevelToken(_useTokenCache);
            // The header value is the token's AuthHeader exactly as returned; no scheme prefix is
            // added here.
            request.AddParameter("Authorization", token.AuthHeader, ParameterType.HttpHeader);
        }

        public void RefreshCachedToken()
        {
            // The authenticator holds no token of its own, so refreshing only touches the
            // manager's cache.
            _accessTokenManager.RefreshCachedToken();
        }
    }
}
