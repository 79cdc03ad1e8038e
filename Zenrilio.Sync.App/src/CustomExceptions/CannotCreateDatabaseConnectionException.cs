/*
 * Sealed SyncAppException that only forwards its message, ShowErrorInfoToUser value and inner
 * exception to the base constructor.
 */
using System;

namespace Zenrilio.Sync.App.CustomExceptions
{
    [Serializable]
    public sealed class CannotCreateDatabaseConnectionException : SyncAppException
    {
        public CannotCreateDatabaseConnectionException(string message, ShowErrorInfoToUser showErrorInfoToUser, Exception innerException)
            : base(message, showErrorInfoToUser, innerException)
        {
        }
    }
}
