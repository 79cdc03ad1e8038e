using System;
using System.Globalization;

namespace Zenrilio.Sync.App.CustomExceptions
{
    /// <summary>
    /// The workstation lock (sp_getapplock) on the resource is held by another workstation.
    /// </summary>
    [Serializable]
    public sealed class AppLockNotAcquiredException : Exception
    {
        public AppLockNotAcquiredException(string resourceId)
            : base(string.Format(CultureInfo.InvariantCulture, "Nie uzyskano blokady {0}", resourceId))
        {
            ResourceId = resourceId;
        }

        public string ResourceId { get; private set; }
    }
}
