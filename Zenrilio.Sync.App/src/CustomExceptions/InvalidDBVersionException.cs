/*
 * NinjectDependencyLoader throws this when module loading reports an unsupported database version.
 */
using System;

namespace Zenrilio.Sync.App.CustomExceptions
{
    [Serializable]
    public class InvalidDBVersionException : Exception
    {
        public InvalidDBVersionException(string message) : base(message) { }
        public InvalidDBVersionException() { }
    }
}
