using System;
using System.Globalization;
using System.Text;

namespace Zenrilio.Core.SyncDomain.Authorization
{
    /// <summary>
    /// Token dostępu do serwisu synchronizacji: treść (rodzaj, klucz API, stanowisko, czas
    /// wystawienia) podpisana HMAC, ważny przez <see cref="LifetimeSeconds"/> od czasu wystawienia.
    /// </summary>
    public class ZenrilioAccessToken
    {
        public const int LifetimeSeconds = 600;

        public ZenrilioAccessToken(ZenrilioAccessTokenType type, ZenrilioCredentials credentials, DateTime issueTime)
        {
            _type = type;
            _credentials = credentials;
            _issueTime = issueTime;
        }

        private readonly ZenrilioAccessTokenType _type;
        private readonly ZenrilioCredentials _credentials;
        private readonly DateTime _issueTime;

        /// <summary>
        /// Podpisywana treść tokena; czas jako DateTime.ToBinary, tak jak podaje go SyncPublic/Ping.
        /// </summary>
        public string Content
        {
            get
            {
                return string.Join("|", ((int)_type).ToString(CultureInfo.InvariantCulture), _credentials.ApiKey, _credentials.MachineName,
                    _issueTime.ToBinary().ToString(CultureInfo.InvariantCulture));
            }
        }

        public string HMAC { get; set; }

        /// <summary>
        /// Wartość nagłówka Authorization: treść w Base64 i podpis.
        /// </summary>
        public string AuthHeader
        {
            get { return "Zenrilio " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Content)) + ":" + HMAC; }
        }

        /// <summary>
        /// Token jest ważny, gdy jeszcze za marginSeconds sekund od now nie minie jego czas ważności.
        /// </summary>
        public bool IsValid(DateTime now, int marginSeconds)
        {
            return now.ToUniversalTime().AddSeconds(marginSeconds) < _issueTime.ToUniversalTime().AddSeconds(LifetimeSeconds);
        }
    }
}
