/*
 * Lock request outcome codes: zero and one are the success cases, and the negative values are
 * failures.
 */
namespace Zenrilio.Sync.App.Locking
{
    internal enum LockErrorCode
    {
        Ok = 0,
        ReentrantOk = 1,
        LockRequestTimedOut = -1,
        LockRequestWasCanceled = -2,
        LockRequestIsDeadlockVictim = -3,
        InvalidArgument = -999,
    }
}
