/*
 * Exception type with no message or extra state, so callers tell it apart by its type.
 */
using System;

namespace Zenrilio.SyncCore.Common.Exceptions
{
    public class SyncWebsiteNotNeededException : Exception
    {
        public SyncWebsiteNotNeededException()
        {
        }
    }
}
