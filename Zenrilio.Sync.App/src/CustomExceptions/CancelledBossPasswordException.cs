/*
 * Exception that carries only a message; callers recognise the condition by its type alone.
 */
using System;

namespace Zenrilio.Sync.App.CustomExceptions
{
    [Serializable]
    public class CancelledBossPasswordException : Exception
    {
        public CancelledBossPasswordException(string message) : base(message) { }
        public CancelledBossPasswordException() { }
    }
}
