/*
 * Single entry point for running pending database operations; it takes no arguments.
 */
namespace Zenrilio.SyncCore.Common.Interfaces.DbOperations
{
    public interface IDbOperationManager
    {
        void RunPendingOperations();
    }
}
