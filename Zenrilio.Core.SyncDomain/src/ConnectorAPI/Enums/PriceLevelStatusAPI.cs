namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Same names and numbers as Zenrilio.Core.SyncDomain.Enums.PriceLevelStatus, so AutoMapper maps the two either way.
    /// </summary>
    public enum PriceLevelStatusAPI
    {
        Defined,
        Approved,
        Closed,
        Active,
    }
}
