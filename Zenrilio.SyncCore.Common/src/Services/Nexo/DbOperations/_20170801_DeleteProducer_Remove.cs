/*
 * Deletes, within the caller's transaction, the sync rows whose discriminator is
 * 'Torrorex_ProducentSynch' and whose sync state id is 3. Rows of other types or in other states
 * are kept.
 */
using System.Data.SqlClient;
using Zenrilio.SyncCore.Common.Interfaces.DbOperations;

namespace Zenrilio.SyncCore.Common.Services.Nexo.DbOperations
{
    public class _20170801_DeleteProducer_Remove : INexoDbOperation
    {
        public void Up(SqlConnection connection, SqlTransaction transaction)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.Connection = connection;
                cmd.Transaction = transaction;
                cmd.CommandText = @"
DELETE FROM [ModelDanychContainer].[Torrorex_Synch]
WHERE __MdmDiscriminator__ = 'Torrorex_ProducentSynch' AND Torrorex_Synch_StanSynchronizacji_Id = 3
                ";
                cmd.ExecuteNonQuery();
            }
        }
    }
}
