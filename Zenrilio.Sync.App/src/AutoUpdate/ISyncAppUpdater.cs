/*
 * Updates the application from a download URL, given the main form.
 */
namespace Zenrilio.Sync.App.AutoUpdate
{
    using System;

    public interface ISyncAppUpdater
    {
        void Update(Uri downloadUrl, SynchronizatorForm mainForm);
    }
}
