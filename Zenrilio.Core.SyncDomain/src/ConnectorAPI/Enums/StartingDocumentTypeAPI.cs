namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Stored as an int in fnx_DocSynch. NotDefined, SalesOrder and SalesOrderRealization carry the numbers of
    /// Zenrilio.Core.SyncDomain.Enums.StartingDocumentType (None, OrderWithoutStatesReservation,
    /// OrderWithStatesReservation), which AutoMapper maps by value; Undefined stands for a missing value.
    /// </summary>
    public enum StartingDocumentTypeAPI
    {
        Undefined = -1,
        NotDefined = 0,
        SalesOrder = 1,
        SalesOrderRealization = 2,
    }
}
