/*
 * Exception type that can be raised with a custom message or with none, and that adds no state of
 * its own.
 */
using System;

namespace Zenrilio.SyncCore.Common.Exceptions
{
    public class InvalidWizardDataException : Exception
    {
        public InvalidWizardDataException(string message) : base(message)
        {
        }

        public InvalidWizardDataException()
        {
        }
    }
}
