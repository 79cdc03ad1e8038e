/*
 * Base for background synchronization tasks: Start runs the overridable Run on the default task
 * scheduler, and derived loops pause through Sleep, which two events control.
 * ImmediateStartResetEvent cuts one wait short, and StopActivityResetEvent, open from
 * construction, holds each Sleep at its end until StartSynchronization opens it again. The error
 * helpers record the failure and then Sleep for a fixed back-off period.
 */
using System;
using System.Configuration;
using System.Threading;
using System.Threading.Tasks;

using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.Core.Infrastructure.ExtensionMethods;
using Zenrilio.SyncCore.Common.WebSyncClient;

using log4net;

namespace Zenrilio.SyncCore.Common.Tasks
{
    public abstract class BaseSynchroTask
    {
        protected ILog Log;
        protected readonly Func<ISyncBaseLocalDB> _synchroLocalDBLocator;
        protected readonly Func<ISyncBaseLocalConnector> _synchroLocalConnectorLocator;
        protected readonly ISyncHighLevelClient _highClient;

        private Task internalTask;
        private CancellationTokenSource _cancellationTokenSource;

        public AutoResetEvent ImmediateStartResetEvent { get;  set; }
        public ManualResetEvent StopActivityResetEvent { get;  set; }
        /// <summary>
        /// A missing or non-numeric LogExtendedExceptionInfo setting makes construction throw.
        /// </summary>
        protected bool _extendedLogging = int.Parse(ConfigurationManager.AppSettings["LogExtendedExceptionInfo"]) != 0;

        protected BaseSynchroTask(Func<ISyncBaseLocalDB> localDBLocator,
            Func<ISyncBaseLocalConnector> localConnectorLocator,
            ISyncHighLevelClient highClient,           
            ISyncPublicClient publicClient)
        {
            _synchroLocalDBLocator = localDBLocator;
            _synchroLocalConnectorLocator = localConnectorLocator;
            _highClient = highClient;
            ImmediateStartResetEvent = new AutoResetEvent(false);
            StopActivityResetEvent = new ManualResetEvent(true);
            _cancellationTokenSource = new CancellationTokenSource();

            // Derived field initializers run before this constructor body, so a subclass that
            // assigns Log there keeps its logger; otherwise the logger is named after the runtime
            // type, e.g. RecoveryTask.
            if (Log == null)
            {
                Log = LogManager.GetLogger(GetType().Name);
            }
        }

        protected static int GetOneSecond()
        {
            return 1000;
        }
        
        protected void ServiceCantRunAction()
        {
            // Disposes whatever instance the locator returns, then backs off for 10*60*1000 =
            // 600000 ms, which is ten minutes.
            var synchroLocalDB = _synchroLocalDBLocator();
            synchroLocalDB.Dispose();
            Sleep(10*60*GetOneSecond());
        }

        protected void ConnectionErrorAction()
        {
            Log.Warn("Brak połączenia z bazą danych");
            Sleep(5*60*GetOneSecond());
        }

        protected void ErrorHandleAction(Exception exception, string text)
        {
            var localDB = _synchroLocalDBLocator();
            // The error is written to the local database log before the one-minute back-off.
            localDB.AddErrorLog(text, exception);

            Log.LogException(exception, _extendedLogging);
            Sleep(60*GetOneSecond());
        }

        protected void Sleep(int miliseconds)
        {
            string taskName = this.GetType().Name;
            // WaitOne returns true only when InstantStartSynchronization signals before the
            // timeout; the AutoResetEvent then resets itself, so one signal shortens one wait.
            if (ImmediateStartResetEvent.WaitOne(miliseconds))
            {
                Log.Info(string.Format("Ręcznie przerwano ImmediateStartResetEvent w klasie {0}", taskName));
            }
            // Blocks with no time limit while StopSynchronization has reset the event, and returns
            // at once when the event is set.
            StopActivityResetEvent.WaitOne();
        }

        protected void Sleep(TimeSpan timeSpan)
        {
            Sleep((int)timeSpan.TotalMilliseconds);
        }

        /// <summary>
        /// A second start before Cancel throws. After Cancel a new token source lets the task
        /// start again.
        /// </summary>
        public virtual void Start(TaskCreationOptions taskCreationOptions = TaskCreationOptions.AttachedToParent)
        {
            if (internalTask != null)
            {
                throw new Exception("Task jest już uruchomiony");
            }

            if (_cancellationTokenSource.IsCancellationRequested)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }

            // Run gets a null state and is not given the token; the token only stops a task that
            // is cancelled before it starts running.
            internalTask = Task.Factory.StartNew(
                () => {
                    Run(null);
                },
                _cancellationTokenSource.Token,
                taskCreationOptions,
                TaskScheduler.Default);
        }

        protected virtual void Run(object state)
        {
        }

        public void Cancel()
        {
            _cancellationTokenSource.Cancel();
            internalTask = null;
        }

        public void StartSynchronization()
        {
            StopActivityResetEvent.Set();
        }

        public void StopSynchronization()
        {
            StopActivityResetEvent.Reset();
        }

        public void InstantStartSynchronization()
        {
            ImmediateStartResetEvent.Set();
        }
    }
}
