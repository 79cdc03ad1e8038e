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
            // is assigned; the period of -1 makes it fire only once.
            timer = new Timer(_ =>
            {
                timer.Dispose();
                // TrySet is used because the timer and the cancellation can race, and only the
                // first of them may complete the task.
                tcs.TrySetResult(null);
            }, null, milliseconds, -1);
            token.Register(() =>
            {
                timer.Dispose();
                tcs.TrySetCanceled();
            });

            return tcs.Task;
        }
    }
}
