namespace Zenrilio.SyncCore.Common.Interfaces.DbOperations
{
    /// <summary>
    /// Operacja bazy danych GT; GTDbOperationProvider wyszukuje je po nazwie tego interfejsu.
    /// </summary>
    public interface IGTDbOperation : IDbOperation
    {
    }
}
