/*
 * Adds no members of its own: the constructor hands the message and the ShowErrorInfoToUser value
 * to SyncAppException.
 */
using System;

namespace Zenrilio.Sync.App.CustomExceptions
{
    [Serializable]
    public sealed class CannotAccessMutexException : SyncAppException
    {
        public CannotAccessMutexException(string message, ShowErrorInfoToUser showErrorInfoToUser)
            : base(message, showErrorInfoToUser)
        {
        }
    }
}
