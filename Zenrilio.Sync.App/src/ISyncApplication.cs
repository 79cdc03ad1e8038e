/*
 * A disposable application with a single Run entry point.
 */
namespace Zenrilio.Sync.App
{
    using System;

    public interface ISyncApplication : IDisposable
    {
        void Run();
    }
}
