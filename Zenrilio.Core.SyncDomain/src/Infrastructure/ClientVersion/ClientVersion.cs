using System;

namespace Zenrilio.Core.Infrastructure.ClientVersion
{
    /// <summary>
    /// Rodzaj i wersja programu sprzedażowego, z którym pracuje synchronizator.
    /// </summary>
    public class ClientVersion
    {
        /// <summary>
        /// Wersja nieznana: Version pozostaje null.
        /// </summary>
        public ClientVersion(ClientType clientType)
        {
            ClientType = clientType;
        }

        /// <summary>
        /// Tekst w postaci "1.2", "1.2.3" lub "1.2.3.4"; inny tekst rzuca wyjątek.
        /// </summary>
        public ClientVersion(string version, ClientType clientType)
            : this(clientType)
        {
            Version = new Version(version);
        }

        public ClientType ClientType { get; set; }

        public Version Version { get; set; }
    }

    public enum ClientType
    {
        InsertGT,
        InsertHandel,
        InsertNexo,
        Navireo,
        PlatinumNavireo,
        PlatinumVirtualVersion
    }
}
