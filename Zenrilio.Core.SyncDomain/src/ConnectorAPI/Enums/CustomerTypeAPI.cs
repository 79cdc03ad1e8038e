namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Same numbers as Zenrilio.Core.SyncDomain.Enums.CustomerType.
    /// </summary>
    public enum CustomerTypeAPI
    {
        Company = 0,
        Natural = 1,
    }
}
