/*
 * Adds no members; its single constructor passes the message and the ShowErrorInfoToUser value to
 * SyncAppException.
 */
using System;

namespace Zenrilio.Sync.App.CustomExceptions
{
    [Serializable]
    public sealed class UpdateCancelledException : SyncAppException
    {
        public UpdateCancelledException(string message, ShowErrorInfoToUser showErrorInfoToUser)
            : base(message, showErrorInfoToUser)
        {
        }
    }
}
