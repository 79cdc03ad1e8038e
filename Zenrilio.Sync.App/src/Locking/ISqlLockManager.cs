namespace Zenrilio.Sync.App.Locking
{
    /// <summary>
    /// Throws AppLockNotAcquiredException when another session holds the lock. The out lock is
    /// only meaningful on true.
    /// </summary>
    public interface ISqlLockManager
    {
        bool TryAcquireLock(string resourceId, out SqlApplicationLock applicationLock);
    }
}
