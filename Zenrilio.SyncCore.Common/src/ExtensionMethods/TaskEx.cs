using System.Threading;
using System.Threading.Tasks;

namespace Zenrilio.SyncCore.Common.ExtensionMethods
{
    public class TaskEx
    {
        /// <summary>
        /// Task-based delay that can be cancelled; cancelling disposes the timer and moves the task
        /// to Canceled.
        /// </summary>
        public static Task Delay(int milliseconds, CancellationToken token)
        {
            var tcs = new TaskCompletionSource<object>();

            Timer timer = null;
            // The timer disposes itself from its callback, which is why it is declared before it
            // is assigned; it is started only once assigned, and the period of -1 makes it fire
            // only once.
            timer = new Timer(_ =>
            {
                timer.Dispose();
                // TrySet is used because the timer and the cancellation can race, and only the
                // first of them may complete the task.
                tcs.TrySetResult(null);
            }, null, Timeout.Infinite, -1);
            timer.Change(milliseconds, -1);
            var registration = token.Register(() =>
            {
                timer.Dispose();
                tcs.TrySetCanceled();
            });
            // The registration is released when the delay ends, so a long-lived token keeps none.
            tcs.Task.ContinueWith(_ => registration.Dispose(), TaskContinuationOptions.ExecuteSynchronously);

            return tcs.Task;
        }
    }
}
