/*
 * NinjectDependencyLoader throws this when module loading reports an invalid password.
 */
using System;

namespace Zenrilio.Sync.App.CustomExceptions
{
    [Serializable]
    public class InvalidBossPasswordException : Exception
    {
        public InvalidBossPasswordException(string message) : base(message) { }
        public InvalidBossPasswordException() { }
    }
}
