/*
 * Operation provider that reports nothing to do: no pending operations, no last-executed marker,
 * and any attempt to save a marker throws NotSupportedException. Its private GetOperations builds,
 * by reflection, a list of every concrete INexoDbOperation class in this assembly, ordered by type
 * name.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Zenrilio.SyncCore.Common.Interfaces;
using Zenrilio.SyncCore.Common.Interfaces.DbOperations;

namespace Zenrilio.SyncCore.Common.Services.Nexo.DbOperations
{
    public class NexoDbOperationProvider : IDbOperationProvider
    {
        public IEnumerable<IDbOperation> GetPendingOperations()
        {
            return new List<IDbOperation>();
        }

        public string GetLastExecutedOperation()
        {
            return null;
        }

        public void SaveLastExecutedOperation(SqlConnection connection, SqlTransaction transaction, string operationName)
        {
            // Every call throws, so callers cannot record progress through this provider.
            throw new NotSupportedException();
        }

        private List<IDbOperation> GetOperations()
        {
            var nexoMigrations = Assembly.GetExecutingAssembly()
                .GetTypes()
                .Where(e => e.IsClass && !e.IsAbstract && e.GetInterface(nameof(INexoDbOperation)) != null)
                .OrderBy(e => e.Name);

            var ops = new List<IDbOperation>();

            foreach (var operation in nexoMigrations)
            {
                var op = Activator.CreateInstance(operation) as IDbOperation;
                ops.Add(op);
            }

            return ops;
        }
    }
}
