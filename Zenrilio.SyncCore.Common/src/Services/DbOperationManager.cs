/*
 * Applies pending database operations one at a time, each on its own connection and transaction,
 * and records each success through the operation provider.
 */
using System;
using System.Data.SqlClient;
using Zenrilio.SyncCore.Common.Interfaces.DbOperations;
using Zenrilio.SyncCore.Common.ServiceArguments;
using log4net;

namespace Zenrilio.SyncCore.Common.Services
{
    public class DbOperationManager : IDbOperationManager
    {
        private readonly SyncLaunchArgs _syncLaunchArgs;
        private readonly IDbOperationProvider _operationProvider;

        public DbOperationManager(SyncLaunchArgs syncLaunchArgs, IDbOperationProvider operationProvider)
        {
            _syncLaunchArgs = syncLaunchArgs;
            _operationProvider = operationProvider;
        }

        public void RunPendingOperations()
        {
            // Operations run in the order the provider returns them, so each one can rely on the
            // earlier ones having committed.
            foreach (var dbOperation in _operationProvider.GetPendingOperations())
            {
                try
                {
                    using (SqlConnection connection = new SqlConnection(_syncLaunchArgs.GetConnectionString()))
                    {
                        connection.Open();
                        // Disposing the transaction without reaching Commit rolls it back, so a
                        // throwing Up leaves neither its changes nor its record behind.
                        using (SqlTransaction transaction = connection.BeginTransaction())
                        {
                            dbOperation.Up(connection, transaction);
                            // The record is written in the same transaction as the operation, so
                            // both commit together; only the short class name is stored, so
                            // same-named classes in different namespaces record the same value.
                            _operationProvider.SaveLastExecutedOperation(connection, transaction, dbOperation.GetType().Name);
                            transaction.Commit();
                        }
                    }
                }
                catch (Exception)
                {
                    // The first failure rolls back its transaction and stops the run, so later
                    // operations never run ahead of one that failed; the caller gets the error.
                    throw;
                }
            }
        }
    }
}
