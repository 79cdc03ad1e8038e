/*
 * Exception type whose message constructors put a log code and a space in front of the message
 * text.
 */
using System;

namespace Zenrilio.SyncCore.Common.Exceptions
{
    public class SyncApiException : Exception
    {
        public SyncApiException()
        {
        }

        /// <summary>
        /// With the default empty logCode the message starts with one space. For example, "failed"
        /// becomes " failed", while "E1" gives "E1 failed".
        /// </summary>
        public SyncApiException(string message, string logCode = "") : base(logCode + " " + message)
        {            
        }

        public SyncApiException(string message, string logCode, Exception innerException)
            : base(logCode + " " + message, innerException)
        {            
        }        
    }
}
