/*
 * Base exception that carries a ShowErrorInfoToUser value alongside the message and inner
 * exception. GetObjectData adds that value to the serialized data.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace Zenrilio.Sync.App.CustomExceptions
{
    [Serializable]
    public class SyncAppException : Exception
    {
        public SyncAppException(string message, ShowErrorInfoToUser showErrorInfoToUser, Exception innerException) : base(message, innerException)
        {
            ShowErrorInfoToUser = showErrorInfoToUser;
        }

        /// <summary>
        /// The two-argument form passes a null inner exception.
        /// </summary>
        public SyncAppException(string message, ShowErrorInfoToUser showErrorInfoToUser) : this(message, showErrorInfoToUser, null)
        {
        }

        public ShowErrorInfoToUser ShowErrorInfoToUser { get; private set; }

        [SecurityCritical]
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            base.GetObjectData(info, context);
            // The value is stored under the key "ShowErrorInfoToUser", after the base exception's
            // fields; any reader must use the same key.
            info.AddValue("ShowErrorInfoToUser", ShowErrorInfoToUser);
        }
    }
}
