namespace Zenrilio.SyncCore.Common.Interfaces.DbOperations
{
    /// <summary>
    /// Operacja bazy danych Nexo; NexoDbOperationProvider wyszukuje je po nazwie tego interfejsu.
    /// </summary>
    public interface INexoDbOperation : IDbOperation
    {
    }
}
