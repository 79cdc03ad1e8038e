namespace Zenrilio.Core.SyncDomain.Authorization
{
    /// <summary>
    /// Klucz API sklepu i nazwa stanowiska, na którym działa synchronizator.
    /// </summary>
    public class ZenrilioCredentials
    {
        public ZenrilioCredentials(string apiKey, string machineName)
        {
            ApiKey = apiKey;
            MachineName = machineName;
        }

        public string ApiKey { get; private set; }

        public string MachineName { get; private set; }
    }
}
