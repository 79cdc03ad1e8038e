/*
 * Reports the version of the process's entry assembly, meaning the launched executable rather than
 * necessarily this library.
 */
namespace Zenrilio.Sync.App
{
    using System;
    using System.Reflection;

    public sealed class SyncApplicationVersion : ISyncApplicationVersion
    {
        public Version Version
        {
            get
            {
                return Assembly.GetEntryAssembly().GetName().Version;
            }
        }
    }
}
