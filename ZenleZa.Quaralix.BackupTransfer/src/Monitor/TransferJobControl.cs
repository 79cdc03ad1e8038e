/*
 * Shows one transfer job as a row with a name link, an upload icon, start/pause and cancel
 * buttons, a captioned progress bar and a hidden red error label. Assigning Job subscribes to the
 * job's PropertyChanged. State changes rebuild the whole row through RefreshJobState, while
 * TransferredBytes changes only move the bar through RefreshTransferredBytes, at most once per
 * refresh interval. SetPartialProgressValues picks a unit and a caption format that the cheaper
 * byte refresh then reuses, so it has to run first. The button handlers drive the job and dispose
 * the control when the row is removed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Globalization;
using ZenleZa.Quaralix.BackupTransfer.Monitor.Properties;

namespace ZenleZa.Quaralix.BackupTransfer.Monitor
{
    public partial class TransferJobControl : UserControl
    {
        /// <summary>
        /// Starts at MinValue so the first TransferredBytes change always passes the throttle; only
        /// RefreshTransferredBytes moves it forward.
        /// </summary>
        DateTime _lastTransferredBytesRefreshTime = DateTime.MinValue;
        /// <summary>
        /// A byte update arriving within 200 ms of the last drawn one is skipped, so the bar shows
        /// the next update that gets through or the next state refresh.
        /// </summary>
        TimeSpan _transferredBytesRefreshInterval = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// Divisor from bytes to the display unit, paired with the caption format below.
        /// SetPartialProgressValues sets both together, and RefreshTransferredBytes reads both, so
        /// they stay in the same unit as the bar's Total.
        /// </summary>
        double _ratio = 1;
        string _partialProgressCaptionFormat = "";

        public TransferJobControl()
        {
            InitializeComponent();
        }

        TransferJob _job;
        /// <summary>
        /// The old job's handler is unhooked before the new one is hooked, so the control never
        /// listens to two jobs. Setting null only detaches, and the row keeps its last text and
        /// icons.
        /// </summary>
        internal TransferJob Job
        {
            get { return _job; }
            set
            {
                if (_job != null)
                {
                    _job.PropertyChanged -= HandleJobPropertyChanged;
                }

                _job = value;

                if (_job != null)
                {
                    BackupNameLinkLabel.Text = _job.Definition.BackupName;

                    _job.PropertyChanged += HandleJobPropertyChanged;
                    // Draws the current state at once, because PropertyChanged only reports later
                    // changes.
                    RefreshJobState();

                    pictureBox1.Image = Resources.upload;
                    toolTip1.SetToolTip(pictureBox1, Resources.UploadToolTip);
                }
            }
        }

        /// <summary>
        /// Requires a non-null job. Each state sets the play button's imageList1 index (0 play, 1
        /// pause, 2 repeat, 4 OK) and its tooltip, and decides whether cancel is enabled; only
        /// Ready, Paused and Failed enable it.
        /// </summary>
        void RefreshJobState()
        {
            switch (_job.State)
            {
                case TransferJobState.Ready:
                    playPauseButton.ImageIndex = 0;
                    toolTip2.SetToolTip(playPauseButton, Resources.StartToolTip);

                    errorMessageLinkLabel.Visible = false;
                    cancelButton.Enabled = true;
                    errorMessageLinkLabel.Text = "";

                    progressBar1.SetValues(0, 0, Resources.ReadyProgressCaption);
                    progressBar1.Visible = true;
                    break;

                case TransferJobState.Checking:
                    playPauseButton.ImageIndex = 1;
                    toolTip2.SetToolTip(playPauseButton, Resources.PauseToolTip);

                    errorMessageLinkLabel.Visible = false;
                    cancelButton.Enabled = false;
                    errorMessageLinkLabel.Text = "";

                    progressBar1.SetValues(0, 0, Resources.CheckingProgressCaption);
                    progressBar1.Visible = true;
                    break;

                case TransferJobState.Transferring:
                    playPauseButton.ImageIndex = 1;
                    toolTip2.SetToolTip(playPauseButton, Resources.PauseToolTip);

                    errorMessageLinkLabel.Visible = false;
                    cancelButton.Enabled = false;
                    errorMessageLinkLabel.Text = "";

                    SetPartialProgressValues(isTransferring: true);

                    progressBar1.Visible = true;
                    break;

                case TransferJobState.Paused:
                    playPauseButton.ImageIndex = 0;
                    toolTip2.SetToolTip(playPauseButton, Resources.StartToolTip);

                    errorMessageLinkLabel.Visible = false;
                    errorMessageLinkLabel.Text = "";
                    cancelButton.Enabled = true;

                    SetPartialProgressValues(isTransferring: false);

                    progressBar1.Visible = true;
                    break;

                case TransferJobState.Failed:
                    playPauseButton.ImageIndex = 2;
                    toolTip2.SetToolTip(playPauseButton, Resources.RetryToolTip);

                    // In Failed the bar is hidden and the red label below shows the error message
                    // in its place; the bar still receives the formatted error caption.
                    progressBar1.Visible = false;

                    progressBar1.SetValues(0, 0, string.Format(CultureInfo.CurrentCulture, Resources.ProgressErrorCaption, _job.ErrorMessage));

                    errorMessageLinkLabel.Text = _job.ErrorMessage;
                    errorMessageLinkLabel.Visible = true;
                    cancelButton.Enabled = true;
                    break;

                case TransferJobState.Finished:
                    playPauseButton.ImageIndex = 4;
                    toolTip2.SetToolTip(playPauseButton, Resources.RemoveToolTip);

                    errorMessageLinkLabel.Visible = false;
                    errorMessageLinkLabel.Text = "";
                    cancelButton.Enabled = false;

                    SetPartialProgressValues(isTransferring: false);

                    progressBar1.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// The unit is chosen from TotalBytes: bytes under 10,240, kilobytes under 10,485,760,
        /// otherwise megabytes. For example, TotalBytes 500,000 and TransferredBytes 250,000 give a
        /// ratio of 1024, so the bar gets 244.14 of 488.28 with the kilobyte caption.
        /// isTransferring only chooses between the uploading and uploaded caption wording.
        /// </summary>
        void SetPartialProgressValues(bool isTransferring)
        {
            if (_job.TotalBytes < 10 * 1024)
            {
                if (isTransferring)
                {
                    _partialProgressCaptionFormat = Resources.UploadingBytesProgressCaption;
                }
                else
                {
                    _partialProgressCaptionFormat = Resources.UploadedBytesProgressCaption;
                }

                _ratio = 1;
            }
            else if (_job.TotalBytes < 10 * 1024 * 1024)
            {
                if (isTransferring)
                {
                    _partialProgressCaptionFormat = Resources.UploadingKilobytesProgressCaption;
                }
                else
                {
                    _partialProgressCaptionFormat = Resources.UploadedKilobytesProgressCaption;
                }
                _ratio = 1024.0;
            }
            else
            {
                if (isTransferring)
                {
                    _partialProgressCaptionFormat = Resources.UploadingMegabytesProgressCaption;
                }
                else
                {
                    _partialProgressCaptionFormat = Resources.UploadedMegabytesProgressCaption;
                }
                _ratio = 1024.0 * 1024.0;
            }

            double current = _job.TransferredBytes / _ratio;
            double total = _job.TotalBytes / _ratio;

            progressBar1.SetValues(current, total, string.Format(CultureInfo.CurrentCulture, _partialProgressCaptionFormat, current, total));
        }

        /// <summary>
        /// May be raised on the job's own thread; any property other than State and
        /// TransferredBytes is ignored.
        /// </summary>
        void HandleJobPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Action refreshAction = null;

            switch (e.PropertyName)
            {
                case "State":
                    refreshAction = RefreshJobState;
                    break;

                case "TransferredBytes":
                    // With the 200 ms interval, an update 150 ms after the last drawn one is
                    // dropped, and one 250 ms after it is drawn.
                    if (DateTime.Now - _lastTransferredBytesRefreshTime > _transferredBytesRefreshInterval)
                    {
                        refreshAction = RefreshTransferredBytes;
                    }
                    break;
            }

            if (refreshAction != null && !this.IsDisposed)
            {
                try
                {
                    // Invoke blocks until the UI thread has run the refresh; otherwise the refresh
                    // runs on the calling thread.
                    if (this.InvokeRequired && this.IsHandleCreated)
                    {
                        Invoke(refreshAction);
                    }
                    else
                    {
                        refreshAction();
                    }
                }
                catch (InvalidOperationException)
                {
                    // This catch block silently ignores the error. It is possible that
                    // the form is closed during the HandleJobPropertyChanged call.
                    // If the application is really shutting down, some exception will
                    // happen (either NullReferenceException because _job is null (which
                    // virtually never happens) or InvalidOperationException because the
                    // control's handle is already gone). Nevertheless, allow the
                    // application to shut down silently.
                }
            }
        }

        /// <summary>
        /// Keeps the Total and unit from the last SetPartialProgressValues call and only rescales
        /// the transferred count, so a changed TotalBytes shows only after the next state refresh.
        /// </summary>
        void RefreshTransferredBytes()
        {
            double current = _job.TransferredBytes / _ratio;

            progressBar1.SetValues(current, progressBar1.Total, string.Format(CultureInfo.CurrentCulture, _partialProgressCaptionFormat, current, progressBar1.Total));

            _lastTransferredBytesRefreshTime = DateTime.Now;
        }

        /// <summary>
        /// Finished disposes the control, which removes the row. Ready, Paused and Failed start the
        /// job, and Checking and Transferring stop it.
        /// </summary>
        private void playPauseButton_Click(object sender, EventArgs e)
        {
            if (_job.State == TransferJobState.Finished)
            {
                Dispose();
                return;
            }

            if (_job.State == TransferJobState.Ready || _job.State == TransferJobState.Paused || _job.State == TransferJobState.Failed)
            {
                _job.Start();
            }
            else if (_job.State == TransferJobState.Checking)
            {
                _job.Stop();
            }
            else if (_job.State == TransferJobState.Transferring)
            {
                _job.Stop();
            }
        }

        private void BackupNameLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Starts the directory that holds the backup file; any failure is swallowed, so
                // the click then does nothing.
                Process.Start(new ProcessStartInfo(_job.Definition.BackupBaseDirectory));
            }
            catch
            {
                // Ignore the error.
            }
        }

        /// <summary>
        /// Acts only on Ctrl+click and only when the job has an error file, which it opens in
        /// Notepad with the path quoted so that spaces survive. ModifierKeys must equal Control
        /// exactly, so Ctrl+Shift does nothing.
        /// </summary>
        private void errorMessageLinkLabel_Click(object sender, EventArgs e)
        {
            if (_job.ErrorFileName != null && ModifierKeys == Keys.Control)
            {
                try
                {
                    Process.Start(new ProcessStartInfo("notepad.exe", "\"" + _job.ErrorFileName + "\""));
                }
                catch
                {
                    // Ignore the error.
                }
            }
        }

        /// <summary>
        /// Cancels the job, then disposes the row; the button is enabled only in the Ready, Paused
        /// and Failed states.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            _job.Cancel();
            Dispose();
        }
    }
}
