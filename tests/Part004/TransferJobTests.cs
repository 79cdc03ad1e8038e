/*
 * Tests the backup transfer job. Its XML job definition must survive a round trip and must read as
 * null when one attribute is spoiled, and a job run by the worker executable must either finish
 * with the file copied and progress shown, or fail with its error shown on the control. Run writes
 * a job file, keeps it open as a read lock, builds the TransferJob from that same stream, and
 * hands job and lock to Show on AppRun's UI thread. Show hosts a TransferJobControl on a shown
 * form, starts the job and pumps messages until the job ends or 60 seconds pass. Afterwards the
 * lock stream's CanRead tells whether the job released the definition file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;
using Zenrilio.Tests.Part007App;
using ZenleZa.Quaralix.BackupTransfer;
using ZenleZa.Quaralix.BackupTransfer.Monitor;

namespace Zenrilio.Tests.Part004
{
    public class TransferJobTests
    {
        /// <summary>
        /// TransferWorker.exe is expected beside the test assembly. The definition carries this
        /// path, so the job knows which program to start.
        /// </summary>
        static readonly string Worker = Path.Combine(Path.GetDirectoryName(typeof(TransferJobTests).Assembly.Location), "TransferWorker.exe");

        [Fact]
        public void JobDefinitionRoundTripsThroughXml()
        {
            var definition = new TransferJobDefinition("/kopie/firma.bak", BackupRetention.Month, Worker, new byte[] { 1, 2, 3 });

            // Going through ToString and XElement.Parse makes the test read freshly parsed text
            // rather than reusing the same element.
            var read = TransferJobDefinition.FromXElement(XElement.Parse(definition.ToXElement().ToString()));

            Assert.Equal("/kopie/firma.bak", read.BackupPath);
            Assert.Equal(BackupRetention.Month, read.BackupRetention);
            Assert.Equal(Worker, read.WorkerPath);
            Assert.Equal(new byte[] { 1, 2, 3 }, read.StartupFileContents);
        }

        /// <summary>
        /// Each row spoils one attribute of an otherwise valid definition: an unknown Version, a
        /// retention name the enum lacks, contents that are not base64, and an empty worker path.
        /// FromXElement must answer each with null rather than an exception.
        /// </summary>
        [Theory]
        [InlineData("Version", "2")]
        [InlineData("BackupRetention", "Forever")]
        [InlineData("StartupFileContents", "not base64!")]
        [InlineData("WorkerPath", "")]
        public void IncompleteJobDefinitionReadsAsNull(string attribute, string value)
        {
            var element = new TransferJobDefinition("/kopie/firma.bak", BackupRetention.Week, Worker, new byte[] { 1 }).ToXElement();
            element.SetAttributeValue(attribute, value);

            Assert.Null(TransferJobDefinition.FromXElement(element));
        }

        [Fact]
        public void JobRunsToFinishedShowingProgress()
        {
            var folder = NewFolder();
            var backup = Path.Combine(folder, "firma.bak");
            // 300 KiB of seeded random data, so every run is the same. At 1024 bytes per KB this
            // gives the "300 z 300 KB" caption, and it is large enough to produce more than two
            // progress updates.
            var contents = new byte[300 * 1024];
            new Random(4).NextBytes(contents);
            File.WriteAllBytes(backup, contents);
            var progress = new List<long>();

            // The observer is attached before Start, so every TransferredBytes change is recorded.
            // The last recorded value must equal the full file length.
            var (job, control, definitionLock) = Run(folder, backup, job2 => job2.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "TransferredBytes") progress.Add(job2.TransferredBytes);
            });

            Assert.Equal(TransferJobState.Finished, job.State);
            Assert.True(progress.Count > 2, "progress lines: " + progress.Count);
            Assert.Equal(contents.Length, progress[progress.Count - 1]);
            Assert.Equal(contents, File.ReadAllBytes(Path.Combine(folder, "target", "firma.bak")));
            Assert.Equal("Wysłano 300 z 300 KB", control.progressBar1.Caption);
            // CanRead turns false once the stream is disposed, so this shows that the job closed
            // the definition lock after success.
            Assert.False(definitionLock.CanRead); // released on success
            // The form was created on the UI thread, so it is disposed there too.
            AppRun.OnUIThread(() => control.FindForm().Dispose());
        }

        [Fact]
        public void FailingWorkerShowsErrorState()
        {
            var folder = NewFolder();

            // The backup path names a file that is never created, which makes the run fail. A null
            // observer means no subscription.
            var (job, control, definitionLock) = Run(folder, Path.Combine(folder, "brak.bak"), null);

            Assert.Equal(TransferJobState.Failed, job.State);
            Assert.Contains("brak.bak", job.ErrorMessage);
            Assert.StartsWith("STATE Failed", job.ExceptionDetail);
            var errorLabel = control.Controls["errorMessageLinkLabel"];
            Assert.True(errorLabel.Visible);
            Assert.Equal(job.ErrorMessage, errorLabel.Text);
            Assert.False(control.progressBar1.Visible);
            // The job still holds the lock after a failure, so the test disposes it itself.
            Assert.True(definitionLock.CanRead); // kept for a retry
            definitionLock.Dispose();
            AppRun.OnUIThread(() => control.FindForm().Dispose());
        }

        static string NewFolder()
        {
            // A GUID-named temp folder keeps tests and repeated runs from sharing files.
            var folder = Path.Combine(Path.GetTempPath(), "Part004-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Writes the job file, wires job and control on a shown form as the monitor does, and runs the job with the worker stand-in.</summary>
        static (TransferJob, TransferJobControl, FileStream) Run(string folder, string backup, Action<TransferJob> observe)
        {
            // The test expects the copy under folder/target, and the process environment set here
            // is what a started worker inherits. It must be set before the job starts.
            Environment.SetEnvironmentVariable("TRANSFERWORKER_TARGET", Path.Combine(folder, "target"));
            var jobFile = Path.Combine(folder, "firma." + TransferJobDefinition.JobExtension);
            new TransferJobDefinition(backup, BackupRetention.Week, Worker, Encoding.UTF8.GetBytes("start")).ToXElement().Save(jobFile);
            // The definition is read from this very stream. FileShare.Read lets others read the
            // file but not write it or delete it while the job holds it.
            var definitionLock = File.Open(jobFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            // The job receives the open stream and decides when to close it, as the two tests'
            // CanRead checks show.
            var job = new TransferJob(TransferJobDefinition.FromXElement(XElement.Load(definitionLock)), definitionLock, null);
            observe?.Invoke(job);
            // On the UI thread the synchronizer's tests use (Part007App's AppRun).
            return AppRun.OnUIThread(() => Show(job, definitionLock));
        }

        static (TransferJob, TransferJobControl, FileStream) Show(TransferJob job, FileStream definitionLock)
        {
            var form = new Form();
            var control = new TransferJobControl();
            form.Controls.Add(control);
            // The form is shown so the control has a window handle, which Control.Invoke calls
            // from the job need.
            form.Show();
            control.Job = job;
            job.Start();
            var watch = Stopwatch.StartNew();
            // DoEvents lets queued Invoke calls from the job run on this thread. The 60-second cap
            // lets a hung worker end in failing asserts instead of a test that never returns.
            while (job.State != TransferJobState.Finished && job.State != TransferJobState.Failed && watch.Elapsed.TotalSeconds < 60)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // The last refresh runs through Invoke on this thread.
            for (var i = 0; i < 20; i++) { Application.DoEvents(); Thread.Sleep(10); }
            return (job, control, definitionLock);
        }
    }
}
