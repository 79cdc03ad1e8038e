/*
 * Adds no members of its own; the two constructors pass the message, the ShowErrorInfoToUser value
 * and, when given, the inner exception to SyncAppException.
 */
using System;

namespace Zenrilio.Sync.App.CustomExceptions
{
    [Serializable]
    public sealed class CannotLoadKernelException : SyncAppException
    {
        public CannotLoadKernelException(string message, ShowErrorInfoToUser showErrorInfoToUser, Exception innerException)
            : base(message, showErrorInfoToUser, innerException)
        {
        }

        public CannotLoadKernelException(string message, ShowErrorInfoToUser showErrorInfoToUser)
            : base(message, showErrorInfoToUser)
        {
        }
    }
}
