/*
 * Four application states: waiting, locking, synchronizing and stopped.
 */
namespace Zenrilio.Sync.App
{
    public enum ApplicationStatus
    {
        Waiting,
        Locking,
        Synchronizing,
        Stopped
    }
}
