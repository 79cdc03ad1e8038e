/*
 * Exposes the application version as a System.Version.
 */
namespace Zenrilio.Sync.App
{
    using System;

    public interface ISyncApplicationVersion
    {
        Version Version { get; }
    }
}
