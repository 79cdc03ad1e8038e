/*
 * Exception type that can be raised with an optional message and adds no state of its own, so
 * callers tell it apart by its type.
 */
using System;

namespace Zenrilio.SyncCore.Common.Exceptions
{
    public class WebsiteDeletedException : Exception
    {
        public WebsiteDeletedException()
        {
        }

        public WebsiteDeletedException(string message) : base(message)
        {
        }
    }
}
