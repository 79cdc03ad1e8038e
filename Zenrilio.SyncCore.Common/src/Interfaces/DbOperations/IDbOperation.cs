/*
 * One database change step, applied by Up inside a connection and transaction the caller supplies.
 */
using System.Data.SqlClient;

namespace Zenrilio.SyncCore.Common.Interfaces.DbOperations
{
    public interface IDbOperation
    {
        void Up(SqlConnection connection, SqlTransaction transaction);
    }
}
