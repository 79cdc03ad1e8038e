/*
 * Supplies the pending IDbOperation steps and the name of the last executed one. Saving that name
 * takes a connection and transaction, so it can share the transaction used for Up.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Zenrilio.SyncCore.Common.Interfaces.DbOperations
{
    public interface IDbOperationProvider
    {
        IEnumerable<IDbOperation> GetPendingOperations();

        string GetLastExecutedOperation();

        void SaveLastExecutedOperation(SqlConnection connection, SqlTransaction transaction, string operationName);
    }
}
