/*
 * Works out which database operations still need to run by comparing a stored marker with a list
 * of operation classes found by reflection. GetOperations creates one instance of every concrete
 * class in this assembly that implements IGTDbOperation, ordered by type name.
 * GetPendingOperations returns the ones that come after the operation named by the last saved
 * marker. SaveLastExecutedOperation writes the marker on the caller's connection and transaction,
 * so the marker is committed or rolled back together with the operation's own changes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.Interfaces.DbOperations;
using Zenrilio.SyncCore.Common.ServiceArguments;

namespace Zenrilio.SyncCore.Common.Services.GT.DbOperations
{
    public class GTDbOperationProvider : IDbOperationProvider
    {
        private readonly SyncLaunchArgs _syncLaunchArgs;

        public GTDbOperationProvider(SyncLaunchArgs syncLaunchArgs)
        {
            _syncLaunchArgs = syncLaunchArgs;
        }

        public IEnumerable<IDbOperation> GetPendingOperations()
        {
            var lastOperation = GetLastExecutedOperation();
            var operations = GetOperations();
            // The match is by simple type name. For example, marker "B" in the list [A, B, C]
            // gives index 1, so only C is pending. An unknown or null marker gives -1, and the
            // whole list is returned.
            var index = operations.FindIndex(e => e.GetType().Name == lastOperation);
            if (index < 0)
            {
                return operations;
            }

            return operations.Skip(index + 1);
        }

        public string GetLastExecutedOperation()
        {
            string operationName = null;

            using (var conn = new SqlConnection(_syncLaunchArgs.GetConnectionString()))
            {
                using (var cmd = new SqlCommand("SELECT TOP(1) mt_SyncMachine FROM fnx__Zenrilio", conn))
                {
                    conn.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        // An empty table or a NULL column leaves the marker null, which makes
                        // every operation pending.
                        if (reader.Read() && !reader.IsDBNull(0))
                        {
                            operationName = reader.GetString(0);
                        }
                    }
                }
            }

            return operationName;
        }

        public void SaveLastExecutedOperation(SqlConnection connection, SqlTransaction transaction, string operationName)
        {
            // There is no WHERE clause, so every row of the table receives the marker.
            using (var cmd = new SqlCommand("UPDATE fnx__Zenrilio SET mt_SyncMachine = @operationName", connection))
            {
                // A null name is stored as an empty string. When read back, it matches no type
                // name, so every operation counts as pending again.
                cmd.Parameters.AddWithValue("@operationName", operationName ?? string.Empty);
                cmd.Transaction = transaction;
                cmd.ExecuteNonQuery();
            }
        }

        private List<IDbOperation> GetOperations()
        {
            var gtMigrations = Assembly.GetExecutingAssembly()
                .GetTypes()
                .Where(e => e.IsClass && !e.IsAbstract && e.GetInterface(nameof(IGTDbOperation)) != null)
                .OrderBy(e => e.Name);

            var ops = new List<IDbOperation>();

            foreach (var operation in gtMigrations)
            {
                var op = Activator.CreateInstance(operation) as IDbOperation;
                ops.Add(op);
            }

            return ops;
        }
    }
}
