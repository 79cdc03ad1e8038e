namespace Zenrilio.Sync.App.Locking
{
    /// <summary>
    /// Returns false when the lock is not acquired. The out lock is only meaningful on true.
    /// </summary>
    public interface ISqlLockManager
    {
        bool TryAcquireLock(string resourceId, out SqlApplicationLock applicationLock);
    }
}
