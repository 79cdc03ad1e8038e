/*
 * Wraps a SQL Server application lock, taken with sp_getapplock and given back with
 * sp_releaseapplock on disposal. The constructor takes the lock at once and throws unless it is
 * granted, so every constructed instance holds a lock. Release and Dispose give the lock back
 * once, after which IsReleased reports true. The connection is only borrowed, is never closed
 * here, and must be open for both calls.
 */
using Zenrilio.Sync.App.CustomExceptions;
using System;
using System.Data;
using System.Data.SqlClient;

namespace Zenrilio.Sync.App.Locking
{
    public class SqlApplicationLock : IDisposable
    {
        private readonly SqlConnection _connection;
        private bool _disposed;
        private readonly string _resourceId;
        private readonly string _lockMode;
        private readonly string _lockOwner;
        /// <summary>
        /// _reentered is set when the server returns ReentrantOk instead of Ok.
        /// </summary>
        private readonly bool _reentered;

        public SqlApplicationLock(SqlConnection connection, string resourceId, string lockMode, string lockOwner)
        {
            _connection = connection;
            _resourceId = resourceId;
            _lockMode = lockMode;
            _lockOwner = lockOwner;

            LockErrorCode result;
            using (var command = new SqlCommand())
            {
                command.Connection = connection;
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "sp_getapplock";
                command.Parameters.Add(new SqlParameter("@Resource", SqlDbType.NVarChar, 255) { Value = _resourceId });
                command.Parameters.Add(new SqlParameter("@LockMode", SqlDbType.NVarChar, 32) { Value = _lockMode });
                command.Parameters.Add(new SqlParameter("@LockOwner", SqlDbType.NVarChar, 32) { Value = _lockOwner });
                // A timeout of 0 makes the server answer at once instead of waiting when another
                // owner holds the resource. That case surfaces as LockRequestTimedOut.
                command.Parameters.Add(new SqlParameter("@LockTimeout", SqlDbType.Int) { Value = 0 });
                command.Parameters.Add(new SqlParameter("@DBPrincipal", SqlDbType.NVarChar, 128) { Value = "public" });
                command.Parameters.Add(new SqlParameter("@Result", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue });

                command.ExecuteNonQuery();
                // The procedure's integer return value is read from the ReturnValue parameter and
                // cast to LockErrorCode.
                result = (LockErrorCode)command.Parameters["@Result"].Value;
            }

            // Ok and ReentrantOk leave the lock held, and InvalidArgument throws
            // ArgumentException. Deadlock, cancellation and timeout throw
            // AppLockNotAcquiredException naming the resource. Any other code throws
            // InvalidOperationException.
            switch (result)
            {
                case LockErrorCode.Ok:
                    break;
                case LockErrorCode.ReentrantOk:
                    _reentered = true;
                    break;
                case LockErrorCode.InvalidArgument:
                    throw new ArgumentException("Nieprawidłowy argument wywołania. Nie powiodło się zablokowanie podmiotu do synchronizacji.");
                case LockErrorCode.LockRequestIsDeadlockVictim:
                case LockErrorCode.LockRequestWasCanceled:
                case LockErrorCode.LockRequestTimedOut:
                    throw new AppLockNotAcquiredException(_resourceId);
                default:
                    throw new InvalidOperationException("Nie powiodło się zablokowanie podmiotu do synchronizacji.");
            }
        }

        public void Release()
        {
            this.Dispose();
        }

        public string ResourceId
        {
            get { return _resourceId; }
        }

        public string LockMode
        {
            get { return _lockMode; }
        }

        public string LockOwner
        {
            get { return _lockOwner; }
        }

        public bool IsReleased
        {
            get { return _disposed; }
        }

        public bool IsReentered
        {
            get { return _reentered; }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // The release passes the same resource, owner and principal as the
                    // acquisition, so the server matches it to the held lock.
                    using (var command = new SqlCommand())
                    {
                        command.Connection = _connection;
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandText = "sp_releaseapplock";
                        command.Parameters.Add(new SqlParameter("@Resource", SqlDbType.NVarChar, 255) { Value = _resourceId });
                        command.Parameters.Add(new SqlParameter("@LockOwner", SqlDbType.NVarChar, 32) { Value = _lockOwner });
                        command.Parameters.Add(new SqlParameter("@DBPrincipal", SqlDbType.NVarChar, 128) { Value = "public" });
                        command.Parameters.Add(new SqlParameter("@Result", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue });

                        command.ExecuteNonQuery();
                        var result = (LockErrorCode)command.Parameters["@Result"].Value;
                    }

                    // This is set only after the release call returns. If ExecuteNonQuery throws,
                    // the object stays unreleased and a later Dispose tries again.
                    _disposed = true;
                }
                //else no unmanaged code to dispose
            }
        }
    }
}
