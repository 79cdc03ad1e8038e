/*
 * Runs one backup transfer by launching a separate worker process and talking to it line by line
 * over its redirected standard input, output and error. A dedicated job thread performs a fixed
 * handshake, then loops over the worker's STATE and CONNECT lines until the worker closes its
 * output. STATE lines drive a guarded state machine and progress counters, and CONNECT lines open
 * a TCP connection that two relay threads bridge to the worker through anonymous pipes whose
 * handles are duplicated into the worker process. Start, Stop, Cancel and Dispose share _stateLock
 * with the job thread. Stop aborts the job thread, and the abort is mapped back to a resumable
 * state.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Net.Sockets;
using System.Diagnostics;
using System.ComponentModel;
using System.Globalization;
using ZenleZa.Quaralix.BackupTransfer.Monitor.Properties;

namespace ZenleZa.Quaralix.BackupTransfer.Monitor
{
    internal sealed class TransferJob : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Guards state transitions, _thread and _abortRequested. Monitor locks are reentrant, so
        /// callers may hold it while assigning State, whose setter locks it again.
        /// </summary>
        private readonly object _stateLock = new object();
        private readonly TransferJobDefinition _definition;
        /// <summary>
        /// Held for the job's lifetime and released exactly once, either when a run finishes or on
        /// Dispose, by swapping it to null.
        /// </summary>
        private IDisposable _definitionLock;
        private string _errorMessage;
        private string _exceptionDetail;
        /// <summary>
        /// Exception text from a CONNECT that failed inside this process. Each CONNECT clears it
        /// and each STATE line consumes it, so only a STATE Failed arriving right after the failed
        /// connect appends it to the detail.
        /// </summary>
        private string _localExceptionDetail;
        private Thread _thread;
        private TransferJobState _state;
        /// <summary>
        /// Stops a second Thread.Abort while the first is still unwinding, and is reset when the
        /// job thread exits.
        /// </summary>
        private bool _abortRequested;
        /// <summary>
        /// Set together with _transferredBytes from the worker's Progress reports and read without
        /// locking.
        /// </summary>
        private long _totalBytes;
        private long _transferredBytes;
        private readonly string _errorFileName;
        /// <summary>
        /// Sent to the worker as the first handshake line.
        /// </summary>
        private readonly string _versionString;
        private Process _workerProcess;
        private StreamWriter _workerWriter;
        private StreamReader _workerReader;
        private StreamReader _workerErrorReader;
        /// <summary>
        /// Holds the first line the worker sends back during the handshake.
        /// </summary>
        private string _workerSelfDescription;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Allowed moves are Ready to Checking or Cancelled; Checking to Ready, Failed or
        /// Transferring; Transferring to Paused, Failed or Finished; and Paused or Failed to
        /// Checking or Cancelled. Finished and Cancelled accept nothing, and anything else throws
        /// InvalidOperationException. The setter raises no PropertyChanged, so callers do that.
        /// </summary>
        internal TransferJobState State
        {
            get { return _state; }
            set
            {
                lock (_stateLock)
                {
                    // Assigning the current value returns before any check, so even Finished to
                    // Finished does not throw.
                    if (value == _state) 
                    {
                        return;
                    }

                    switch (_state)
                    {
                        case TransferJobState.Ready:
                            switch (value)
                            {
                                case TransferJobState.Checking:
                                case TransferJobState.Cancelled:
                                    break;
                                default:
                                    throw new InvalidOperationException();
                            }
                            break;
                        case TransferJobState.Checking:
                            switch (value)
                            {
                                case TransferJobState.Ready:
                                case TransferJobState.Failed:
                                case TransferJobState.Transferring:
                                    break;
                                default:
                                    throw new InvalidOperationException();
                            }
                            break;
                        case TransferJobState.Transferring:
                            switch (value)
                            {
                                case TransferJobState.Paused:
                                case TransferJobState.Failed:
                                case TransferJobState.Finished:
                                    break;
                                default:
                                    throw new InvalidOperationException();
                            }
                            break;
                        case TransferJobState.Paused:
                            switch (value)
                            {
                                case TransferJobState.Checking:
                                case TransferJobState.Cancelled:
                                    break;
                                default:
                                    throw new InvalidOperationException();
                            }
                            break;
                        case TransferJobState.Failed:
                            switch (value)
                            {
                                case TransferJobState.Checking:
                                case TransferJobState.Cancelled:
                                    break;
                                default:
                                    throw new InvalidOperationException();
                            }
                            break;
                        case TransferJobState.Finished:
                            throw new InvalidOperationException();
                        // Cancelled and any unlisted value end up here, which makes them terminal.
                        default:
                            throw new InvalidOperationException();
                    }
                    _state = value;
                }
            }
        }

        public long TransferredBytes { get { return _transferredBytes; } }
        public long TotalBytes { get { return _totalBytes; } }
        public string ExceptionDetail { get { return _exceptionDetail; } }
        public string ErrorMessage { get { return _errorMessage; } }

        internal TransferJobDefinition Definition { get { return _definition; } }
        internal string ErrorFileName { get { return _errorFileName; } }

        /// <summary>
        /// Only stores its arguments and starts nothing. A null versionString falls back to the
        /// assembly's file version.
        /// </summary>
        internal TransferJob(TransferJobDefinition definition, IDisposable definitionLock, string errorFileName, string versionString = null)
        {
            _definition = definition;
            _definitionLock = definitionLock;
            _errorFileName = errorFileName;
            _versionString = versionString ?? AssemblyInfoAccess.FileVersionString;
        }

        /// <summary>
        /// Runs on the job thread and blocks until the worker exits. Its result is expressed only
        /// through State, _errorMessage and _exceptionDetail.
        /// </summary>
        internal void ExecuteWorker()
        {
            var info = new ProcessStartInfo(_definition.WorkerPath)
                       	{
                       		UseShellExecute = false,
                       		CreateNoWindow = true,
                       		RedirectStandardInput = true,
                       		RedirectStandardOutput = true,
                       		RedirectStandardError = true,
                       	};

            using (_workerProcess = Process.Start(info))
            {
                try
                {
                    string errorMessage;
                    // AutoFlush makes each protocol line reach the worker before the monitor
                    // blocks waiting for the worker's reply.
                    using (_workerWriter = new StreamWriter(_workerProcess.StandardInput.BaseStream))
                    using (_workerReader = new StreamReader(_workerProcess.StandardOutput.BaseStream))
                    using (_workerErrorReader = new StreamReader(_workerProcess.StandardError.BaseStream))
                    {
                        _workerWriter.AutoFlush = true;

                        // wymiana informacji
                        Handshake();

                        string command;
                        // A null line means the worker closed its standard output, which ends the
                        // conversation.
                        while ((command = _workerReader.ReadLine()) != null)
                        {
                            if (command.StartsWith("STATE "))
                            {
                                ExecuteStateCommand(command);
                            }
                            else if (command.StartsWith("CONNECT "))
                            {
                                // Clearing this first means a retained detail always describes the
                                // most recent connection attempt.
                                _localExceptionDetail = null;
                                ExecuteConnectCommand(command);
                            }
                            else
                            {
                                // An unrecognised line kills the worker and fails the job with the
                                // line as detail. The loop then drains until the killed worker's
                                // output ends.
                                KillWorker();
                                _errorMessage = Resources.UnknownWorkerCommand;
                                _exceptionDetail = command;
                                lock (_stateLock)
                                {
                                    State = TransferJobState.Failed;
                                }
                            }
                        }

                        // Standard error is read only after standard output has closed. ReadToEnd
                        // blocks until the worker closes it, and after a STATE Failed it has
                        // already been consumed.
                        errorMessage = _workerErrorReader.ReadToEnd();
                    }

                    _workerProcess.WaitForExit();
                    // Exit code 0 counts as success only if the job reached Transferring. A worker
                    // that exits 0 while still Checking becomes Failed, with "0", a newline and
                    // its error output as detail.
                    if (_workerProcess.ExitCode == 0 && State == TransferJobState.Transferring)
                    {
                        lock (_stateLock)
                        {
                            State = TransferJobState.Finished;
                        }
                    }
                    else if (State != TransferJobState.Failed)
                    {
                        _errorMessage = Resources.NonZeroWorkerProcessExitCodeMessage;
                        _exceptionDetail = _workerProcess.ExitCode.ToString(CultureInfo.InvariantCulture) + Environment.NewLine + 
                                           errorMessage;
                        lock (_stateLock)
                        {
                            State = TransferJobState.Failed;
                        }
                    }
                }
                catch
                {
                    // Any exception, including the ThreadAbortException raised by Stop, kills the
                    // worker so it is not left running, then propagates to WorkerThreadMethod.
                    KillWorker();
                    throw;
                }
            }
        }

        /// <summary>
        /// Process.Kill throws these types when the process cannot be terminated or has already
        /// exited. Either way the worker is no longer a concern, so they are swallowed.
        /// </summary>
        private void KillWorker()
        {
            try
            {
                _workerProcess.Kill();
            }
            catch (Win32Exception)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Expected forms are "STATE Checking|Transferring [Progress done/total]" and "STATE Failed
        /// [words]". For example, "STATE Transferring Progress 1024/4096" sets Transferring, stores
        /// 1024 and 4096, and raises a change only for TransferredBytes.
        /// </summary>
        private void ExecuteStateCommand(string commandLine)
        {
            // Snapshot and clear the detail so it can be attached to this line only, never to a
            // later one.
            var localExceptionDetail = _localExceptionDetail;
            _localExceptionDetail = null;

            var words = commandLine.Split(new[]{' '}, StringSplitOptions.RemoveEmptyEntries);
            // A bare "STATE" carries no information and is ignored.
            if (words.Length <= 1) { return; }

            switch (words[1])
            {
                case "Checking":
                case "Transferring":
                    // Parsing by name works because the protocol words match the enum member names
                    // exactly.
                    var newState = (TransferJobState)Enum.Parse(typeof (TransferJobState), words[1]);
                    lock (_stateLock)
                    {
                        // Notification is raised only on a real change, so repeated progress lines
                        // in the same state do not raise State.
                        if (newState != State)
                        {
                            State = newState;
                            OnPropertyChanged("State");
                        }
                    }
                    if (words.Length <= 2) { break; }

                    switch (words[2])
                    {
                        case "Progress":
                            if (words.Length <= 3) { break; }
                            var totals = words[3].Split('/');
                            long transferred;
                            long total;
                            // Malformed totals such as "12" or "a/b" are dropped silently, leaving
                            // the previous counters.
                            if (totals.Length == 2 && long.TryParse(totals[0], out transferred) && long.TryParse(totals[1], out total))
                            {
                                _transferredBytes = transferred;
                                _totalBytes = total;
                                OnPropertyChanged("TransferredBytes");
                            }
                            break;
                        default:
                            return;
                    }
                    break;
                // On failure the worker is expected to write to standard error a message line,
                // then a line that is skipped, then free-form detail up to end of stream.
                case "Failed":
                    _errorMessage = _workerErrorReader.ReadLine();
                    _workerErrorReader.ReadLine();
                    _exceptionDetail = _workerErrorReader.ReadToEnd();
                    if (String.IsNullOrEmpty(_errorMessage))
                    {
                        // Without a message, the words after "Failed" become the text, so "STATE
                        // Failed disk full" fills the resource format with "disk full".
                        _errorMessage = String.Format(Resources.NoErrorMessageFromWorker, String.Join(" ", words.Skip(2)));
                    }
                    if (String.IsNullOrEmpty(_exceptionDetail))
                    {
                        _exceptionDetail = commandLine;
                    }
                    else
                    {
                        // Resulting detail is the command line, a blank line, the worker's error
                        // text, and then, if present, a blank line and the local connect
                        // exception.
                        _exceptionDetail = commandLine + Environment.NewLine + Environment.NewLine + _exceptionDetail;
                    }
                    if (localExceptionDetail != null)
                    {
                        _exceptionDetail = _exceptionDetail + Environment.NewLine + Environment.NewLine + localExceptionDetail;
                    }
                    lock (_stateLock)
                    {
                        State = TransferJobState.Failed;
                    }
                    break;
                // Unknown state words are ignored without changing anything.
                default:
                    return;
            }
        }

        /// <summary>
        /// Order is fixed: the version line goes out, one reply line comes in, then path, retention
        /// and startup file contents go out. Base64 keeps the binary file contents on a single text
        /// line.
        /// </summary>
        private void Handshake()
        {
            _workerWriter.WriteLine("BackupTransfer Monitor Version " + _versionString);
            _workerSelfDescription = _workerReader.ReadLine();
            _workerWriter.WriteLine(_definition.BackupPath);
            _workerWriter.WriteLine(_definition.BackupRetention);
            _workerWriter.WriteLine(Convert.ToBase64String(_definition.StartupFileContents));
        }

        /// <summary>
        /// Parses "CONNECT host:port" and always answers with one line beginning "CONNECT". An
        /// address containing ':' splits into more than two parts and is reported as a syntax
        /// error.
        /// </summary>
        private void ExecuteConnectCommand(string commandLine)
        {
            var serverEndpoint = commandLine.Substring("CONNECT ".Length).Split(':');
            string serverAddress;
            int serverPort;
            if (serverEndpoint.Length != 2 || String.IsNullOrEmpty(serverAddress = serverEndpoint[0]) || !int.TryParse(serverEndpoint[1], out serverPort))
            {
                _workerWriter.WriteLine("CONNECT syntax error");
                _workerWriter.Flush();
                return;
            }

            // The plain locals own resources until they are handed off. The "Connected" copies are
            // what the relay threads capture, and nulling the originals on handoff tells the
            // finally block what it still has to dispose.
            var tcpClient = new TcpClient();
            NetworkStream tcpStream = null;
            AnonymousPipeServerStream downloaderStream = null;
            AnonymousPipeServerStream uploaderStream = null;
            TcpClient tcpClientConnected = null;
            NetworkStream tcpStreamConnected = null;
            AnonymousPipeServerStream downloaderStreamConnected = null;
            AnonymousPipeServerStream uploaderStreamConnected = null;

            try
            {
                try
                {
                    tcpClient.Connect(serverAddress, serverPort);
                    tcpStream = tcpClient.GetStream();

                    // The worker writes outbound data into the uploader pipe for the monitor to
                    // read and forward. The monitor writes received TCP data into the downloader
                    // pipe for the worker to read.
                    uploaderStream = new AnonymousPipeServerStream(PipeDirection.In);
                    downloaderStream = new AnonymousPipeServerStream(PipeDirection.Out);

                    // Whichever relay thread finishes second disposes the shared uploader pipe,
                    // TCP stream and client. The downloader pipe is closed by the downloader
                    // itself when the socket ends.
                    var completionLock = new object();
                    var uploaderFinished = false;
                    var downloaderFinished = false;

                    var uploader = new Thread(() =>
                                              	{
                                              		try
                                              		{
                                              			var buffer = new byte[4096];
                                              			for (; ; )
                                              			{
                                              				// A read of zero means the worker closed its write
                                              				// end. Any exception also ends the relay and is
                                              				// treated like end of stream.
                                              				var readLength = uploaderStreamConnected.Read(buffer, 0, buffer.Length);
                                              				if (readLength <= 0)
                                              				{
                                              					break;
                                              				}
                                              				tcpStreamConnected.Write(buffer, 0, readLength);
                                              			}
                                              		}
                                              		catch
                                              		{
                                                        // ignored
                                              		}
                                              		finally
                                              		{
                                              			lock (completionLock)
                                              			{
                                              				uploaderFinished = true;
                                              				if (downloaderFinished)
                                              				{
                                              					uploaderStreamConnected.Dispose();
                                              					tcpStreamConnected.Dispose();
                                              					tcpClientConnected.Dispose();
                                              				}
                                              			}
                                              		}
                                              	})
                                   {
                                       // Background threads do not keep the monitor process alive
                                       // on shutdown.
                                       IsBackground = true, 
                                       Name = _definition.BackupName + " uploader Thread (Worker => Monitor => " + serverAddress + ":" + serverPort + ")"
                                   };
                    var downloader = new Thread(() =>
                                                	{
                                                		try
                                                		{
                                                			var buffer = new byte[4096];
                                                			for (; ; )
                                                			{
                                                				// A zero read means the server closed the
                                                				// connection. WaitForPipeDrain holds back further
                                                				// socket reads until the worker has consumed what
                                                				// was written.
                                                				var readLength = tcpStreamConnected.Read(buffer, 0, buffer.Length);
                                                				if (readLength <= 0)
                                                				{
                                                					break;
                                                				}
                                                				downloaderStreamConnected.Write(buffer, 0, readLength);
                                                				downloaderStreamConnected.WaitForPipeDrain();
                                                			}
                                                			// Closing the server end lets the worker's reads see
                                                			// end of stream.
                                                			downloaderStreamConnected.Close();
                                                		}
                                                		catch
                                                		{
                                                            // ignored
                                                		}
                                                		finally
                                                		{
                                                			lock (completionLock)
                                                			{
                                                				downloaderFinished = true;
                                                				if (uploaderFinished)
                                                				{
                                                					uploaderStreamConnected.Dispose();
                                                					tcpStreamConnected.Dispose();
                                                					tcpClientConnected.Dispose();
                                                				}
                                                			}
                                                		}
                                                	});
                    downloader.Name = _definition.BackupName + " downloader Thread (" + serverAddress + ":" + serverPort + " => Monitor => Worker)";
                    downloader.IsBackground = true;

                    using (var currentProcess = Process.GetCurrentProcess())
                    {
                        IntPtr uploaderHandle, downloaderHandle;
                        // Each pipe's client end is duplicated into the worker's handle table with
                        // the same access and without inheritance. The resulting values are
                        // meaningful only inside the worker and are sent as "CONNECT OK
                        // uploader/downloader".
                        if (NativeMethods.DuplicateHandle(currentProcess.Handle, uploaderStream.ClientSafePipeHandle.DangerousGetHandle(), _workerProcess.Handle, out uploaderHandle, 0, false, NativeMethods.DuplicateHandleOptions.DUPLICATE_SAME_ACCESS) &&
                            NativeMethods.DuplicateHandle(currentProcess.Handle, downloaderStream.ClientSafePipeHandle.DangerousGetHandle(), _workerProcess.Handle, out downloaderHandle, 0, false, NativeMethods.DuplicateHandleOptions.DUPLICATE_SAME_ACCESS))
                        {
                            _workerWriter.WriteLine("CONNECT OK " + uploaderHandle + "/" + downloaderHandle);
                            _workerWriter.Flush();
                            // The monitor's own copies of the client ends are closed so that the
                            // worker's handles are the only ones left. When the worker closes its
                            // write handle, the uploader's read returns zero.
                            uploaderStream.DisposeLocalCopyOfClientHandle();
                            downloaderStream.DisposeLocalCopyOfClientHandle();
                            
                            // Ownership passes to the relay threads. The captured variables are
                            // assigned before Start, so the threads see them set.
                            tcpClientConnected = tcpClient;
                            tcpClient = null;
                            tcpStreamConnected = tcpStream;
                            tcpStream = null;
                            uploaderStreamConnected = uploaderStream;
                            uploaderStream = null;
                            downloaderStreamConnected = downloaderStream;
                            downloaderStream = null;
                            uploader.Start();
                            downloader.Start();
                        }
                        else
                        {
                            // When duplication fails nothing has been handed off, so the finally
                            // block disposes everything.
                            _workerWriter.WriteLine("CONNECT handle duplication error");
                            _workerWriter.Flush();
                        }
                    }
                }
                catch (SocketException exception)
                {
                    // AutoFlush delivers this reply. The exception text is kept for the worker's
                    // expected STATE Failed.
                    _workerWriter.WriteLine("CONNECT socket error");
                    _localExceptionDetail = exception.ToString();
                }
                catch (ArgumentException exception)
                {
                    // Connect raises ArgumentException for an unusable host string or a port
                    // outside the valid range.
                    _workerWriter.WriteLine("CONNECT invalid address or port");
                    _localExceptionDetail = exception.ToString();
                }
            }
            finally
            {
                // After a successful handoff all four locals are null and nothing is disposed
                // here. On any failure the socket and both pipes are released.
                if (tcpClient != null)
                {
                    tcpClient.Dispose();
                }
                if (tcpStream != null)
                {
                    tcpStream.Dispose();
                }
                if (uploaderStream != null)
                {
                    uploaderStream.Dispose();
                }
                if (downloaderStream != null)
                {
                    downloaderStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Starts a run only from Ready, Paused or Failed and only when no job thread exists;
        /// otherwise it returns quietly. The new thread sets Checking itself.
        /// </summary>
        internal void Start()
        {
            lock (_stateLock)
            {
                if ((_state != TransferJobState.Ready) &&
                    (_state != TransferJobState.Paused) &&
                    (_state != TransferJobState.Failed))
                {
                    return;
                }
                if (_thread != null)
                {
                    return;
                }
                _thread = new Thread(WorkerThreadMethod);
                _thread.Name = String.Format(CultureInfo.InvariantCulture, "Worker thread for {0} backup upload job", _definition.BackupName);
                _thread.Start();
            }
        }

        /// <summary>
        /// Acts only while Checking or Transferring, with a live thread, and at most once per run.
        /// The abort surfaces in ExecuteWorker, which kills the worker, and WorkerThreadMethod then
        /// maps the state back.
        /// </summary>
        internal void Stop()
        {
            lock (_stateLock)
            {
                if ((_state != TransferJobState.Checking) &&
                    (_state != TransferJobState.Transferring))
                {
                    return;
                }
                if ((_thread == null) || _abortRequested)
                {
                    return;
                }
                _abortRequested = true;
                _thread.Abort();
            }
        }

        /// <summary>
        /// Dispose first stops any run and releases the definition lock, then the job becomes
        /// Cancelled. The notification is raised after the lock is left.
        /// </summary>
        internal void Cancel()
        {
            lock (_stateLock)
            {
                Dispose();
                State = TransferJobState.Cancelled;
            }
            OnPropertyChanged("State");
        }

        /// <summary>
        /// Can be called repeatedly: Stop returns when idle, and the definition lock is disposed
        /// only once.
        /// </summary>
        public void Dispose()
        {
            Stop();
            DisposeDefinitionLock();
        }

        private void DisposeDefinitionLock()
        {
            // Exchange makes sure that only one of the job thread and a concurrent Dispose sees
            // the lock and disposes it.
            var lockToDispose = Interlocked.Exchange(ref _definitionLock, null);
            if (lockToDispose != null)
            {
                lockToDispose.Dispose();
            }
        }

        private void OnPropertyChanged(params string[] propertyNames)
        {
            // Copying the delegate keeps a concurrent unsubscribe from turning it null mid-call.
            // Handlers run on the calling thread, often the job thread.
            var eventHandlers = PropertyChanged;
            if (eventHandlers != null)
            {
                foreach (var propertyName in propertyNames)
                {
                    eventHandlers(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        private void WorkerThreadMethod()
        {
            // Each run starts with empty error fields, so old failures do not leak into a restart.
            _errorMessage = null;
            _exceptionDetail = null;
            _localExceptionDetail = null;
            try
            {
                State = TransferJobState.Checking;
                OnPropertyChanged("State");
                ExecuteWorker();
            }
            catch (ThreadAbortException)
            {
                HandleThreadAbort();
            }
            catch (Exception exception)
            {
                // An exception wrapping an abort is also treated as a Stop rather than a failure.
                if (exception.InnerException is ThreadAbortException)
                {
                    HandleThreadAbort();
                }
                else
                {
                    // Other exceptions fail the job, keeping the message and full exception text
                    // for display.
                    _exceptionDetail = exception.ToString();
                    _errorMessage = exception.Message;
                    State = TransferJobState.Failed;
                }
            }
            finally
            {
                // Only a finished job gives up the definition lock. Failed, Ready or Paused jobs
                // keep it so they can be started again.
                if (State == TransferJobState.Finished)
                {
                    DisposeDefinitionLock();
                }
                OnPropertyChanged("State");
                lock (_stateLock)
                {
                    _abortRequested = false;
                    // Clearing the thread under the lock is what lets Start create a new run.
                    _thread = null;
                }
            }
        }

        /// <summary>
        /// A stop during Checking returns to Ready and one during Transferring becomes Paused. Any
        /// other state, such as Failed or Finished, is left unchanged.
        /// </summary>
        private void HandleThreadAbort()
        {
            if (State == TransferJobState.Checking)
            {
                State = TransferJobState.Ready;
            }
            else if (State == TransferJobState.Transferring)
            {
                State = TransferJobState.Paused;
            }
        }
    }
}
