using System;

namespace Zenrilio.Core.Infrastructure.Time
{
    /// <summary>
    /// Czas, z którym porównywane są tokeny wystawione według czasu serwera.
    /// </summary>
    public static class AzureTime
    {
        public static DateTime Local
        {
            get { return DateTime.Now; }
        }
    }
}
