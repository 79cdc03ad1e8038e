/*
 * Exception that can carry an X403Subcode and a details string besides its message, both exposed
 * through read-only properties. Each constructor fills a different subset of these values, and any
 * value a constructor leaves out keeps its default.
 */
using System;
using Zenrilio.Core.SyncDomain.Enums;

namespace Zenrilio.SyncCore.Common.Exceptions
{
    public class SyncApiForbiddenException : Exception
    {
        /// <summary>
        /// Constructors that take no subcode leave this at the enum's default value.
        /// </summary>
        private readonly X403Subcode _x403Subcode;
        /// <summary>
        /// Starts as an empty string, so MessageDetails is null only when a caller passes null
        /// explicitly.
        /// </summary>
        private readonly string _messageDetails = string.Empty;

        public SyncApiForbiddenException()
        {
        }

        public SyncApiForbiddenException(string message) : base(message)
        {
        }

        public SyncApiForbiddenException(string message, X403Subcode x403Subcode) : base(message)
        {
            _x403Subcode = x403Subcode;
        }

        public SyncApiForbiddenException(string message, string messageDetails, X403Subcode x403Subcode) : base(message)
        {
            _x403Subcode = x403Subcode;
            _messageDetails = messageDetails;
        }

        public SyncApiForbiddenException(string message, string messageDetails, X403Subcode x403Subcode, Exception innerException) : base(message, innerException)
        {
            _x403Subcode = x403Subcode;
            _messageDetails = messageDetails;
        }

        public SyncApiForbiddenException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public X403Subcode X403Subcode
        {
            get { return _x403Subcode; }
        }

        public string MessageDetails
        {
            get { return _messageDetails; }
        }
    }
}
