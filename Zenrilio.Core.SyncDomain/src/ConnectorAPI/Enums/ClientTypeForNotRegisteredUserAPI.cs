namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Same numbers as Zenrilio.Core.SyncDomain.Enums.ClientTypeForNotRegisteredUser (Regular, OneTime),
    /// which AutoMapper maps by value because the names differ.
    /// </summary>
    public enum ClientTypeForNotRegisteredUserAPI
    {
        RegularCustomer = 0,
        InsertExisting = 1,
    }
}
