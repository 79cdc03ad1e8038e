/*
 * Finds the discount sync rows whose mt_Id differs from mt_SubiektId. It clears their sync link
 * and dates and sets their state id to 1. It then sets the change date on the customer sync rows
 * that use one of those discounts. Both steps run on the caller's connection and transaction, so
 * they commit or roll back together with the rest of that transaction.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Zenrilio.SyncCore.Common.Interfaces.DbOperations;

namespace Zenrilio.SyncCore.Common.Services.GT.DbOperations
{
    public class _20170511_FixDiscounts : IGTDbOperation
    {
        public void Up(SqlConnection connection, SqlTransaction transaction)
        {
            var subiektIds = new List<int>();
            using (var cmd = new SqlCommand("SELECT mt_SubiektId FROM dbo.fnx_SlRabatSynch WHERE mt_Id != mt_SubiektId", connection))
            {
                cmd.Connection = connection;
                cmd.Transaction = transaction;
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        subiektIds.Add(reader.GetInt32(0));
                    }
                }
            }

            // When no rows mismatch, nothing is updated at all. This also means an empty IN ()
            // list is never sent, which SQL Server would reject.
            if (subiektIds.Count > 0)
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.Connection = connection;
                    cmd.Transaction = transaction;
                    cmd.CommandText =
                        "UPDATE [dbo].[fnx_SlRabatSynch] SET [mt_MultiStoreId] = NULL, [mt_LastSynchDate] = NULL, [mt_LastChangeDate] = NULL, [mt_StateId] = 1 WHERE mt_Id != mt_SubiektId";
                    cmd.ExecuteNonQuery();

                    // The ids are ints, so joining them gives a list such as "4, 9, 12" that is
                    // placed into the IN clause below.
                    var subiektIdsInSqlList = string.Join(", ", subiektIds);

                    // Only customer rows that are flagged to use a discount, are flagged as shop
                    // clients, and whose non-null discount id is one of the collected ids get
                    // GETDATE() as their change date.
                    cmd.CommandText = string.Format(
                        "UPDATE kontr_sync\r\n" +
                        "                                          SET kontr_sync.mt_LastChangeDate = GETDATE()\r\n" +
                        "                                          FROM dbo.fnx_KontrahentSklepuSynch AS kontr_sync\r\n" +
                        "                                          INNER JOIN dbo.kh__Kontrahent AS kontr\r\n" +
                        "                                          ON kontr_sync.mt_SubiektId = kontr.kh_Id\r\n" +
                        "                                          WHERE kontr.kh_StosujRabatWMultistore = 1 AND kontr.kh_KlientSklepuInternetowego = 1 AND kontr.kh_IdRabat IS NOT NULL\r\n" +
                        "                                          AND kontr.kh_IdRabat IN ({0})"
                        , subiektIdsInSqlList);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
