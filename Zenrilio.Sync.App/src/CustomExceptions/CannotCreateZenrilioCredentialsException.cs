/*
 * Sealed SyncAppException that passes its message, ShowErrorInfoToUser value and inner exception
 * unchanged to the base constructor.
 */
using System;

namespace Zenrilio.Sync.App.CustomExceptions
{
    [Serializable]
    public sealed class CannotCreateZenrilioCredentialsException : SyncAppException
    {
        public CannotCreateZenrilioCredentialsException(string message, ShowErrorInfoToUser showErrorInfoToUser, Exception innerException)
            : base(message, showErrorInfoToUser, innerException)
        {
        }
    }
}
