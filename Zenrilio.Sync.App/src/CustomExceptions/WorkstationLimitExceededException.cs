/*
 * NinjectDependencyLoader throws this when module loading reports that the workstation limit was
 * exceeded.
 */
using System;

namespace Zenrilio.Sync.App.CustomExceptions
{
    [Serializable]
    public class WorkstationLimitExceededException : Exception
    {
        public WorkstationLimitExceededException() { }
        public WorkstationLimitExceededException(string message) : base(message) { }
    }
}
