/*
 * Operation whose Up does nothing, so running it changes no data.
 */
using System.Data.SqlClient;
using Zenrilio.SyncCore.Common.Interfaces.DbOperations;

namespace Zenrilio.SyncCore.Common.Services.Nexo.DbOperations
{
    public class _20170424_StartUp : INexoDbOperation
    {
        public void Up(SqlConnection connection, SqlTransaction transaction)
        {
        }
    }
}
