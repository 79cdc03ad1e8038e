/*
 * Shows the synchronizer's log and progress in a window that may be updated from any thread: each
 * public update goes through RunOnUIThread, which posts to the UI thread with BeginInvoke when
 * needed. Log lines are inserted at the top with a local timestamp, progress is clamped to the
 * range 0 to 100, and the list's context menu copies the selected line to the clipboard.
 */
namespace Zenrilio.Sync.App
{
    using System;
    using System.Globalization;
    using System.Windows.Forms;
    using Zenrilio.Sync.App.Properties;
    using Zenrilio.SyncCore.Common.Interfaces;

    /// <summary>
    /// Status window of the synchronizer: what happened (newest first) and the progress of the running
    /// step. Closing it only hides it; the application lives in the tray.
    /// </summary>
    public class SynchronizatorForm : Form
    {
        private readonly ListBox _logListBox;
        private readonly ProgressBar _progressBar;

        public SynchronizatorForm(string configName)
        {
            Text = string.Format(CultureInfo.CurrentCulture, Resources.SynchronizatorForm_CaptionFormat, configName);
            Icon = Resources.ZenrilioSyncAppIcon;
            Width = 560;
            Height = 360;
            StartPosition = FormStartPosition.CenterScreen;

            _progressBar = new ProgressBar { Dock = DockStyle.Bottom, Height = 18, Minimum = 0, Maximum = 100 };
            _logListBox = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, HorizontalScrollbar = true };
            var copyMenu = new ContextMenuStrip();
            copyMenu.Items.Add(Resources.LogListBox_ContextMenu_Copy, null, (sender, e) => CopySelectedLine());
            _logListBox.ContextMenuStrip = copyMenu;
            // The list is added before the progress bar; WinForms docks controls in reverse order
            // of addition, so the bar takes the bottom edge first and the list fills what is left.
            Controls.Add(_logListBox);
            Controls.Add(_progressBar);

            // The handle is needed at once: the synchronization task reports here through BeginInvoke.
            CreateHandle();
        }

        public void Restore()
        {
            RunOnUIThread(() =>
            {
                Show();
                // Show alone does not restore a minimized window, so the state is reset before
                // Activate brings it to the front.
                if (WindowState == FormWindowState.Minimized)
                {
                    WindowState = FormWindowState.Normal;
                }

                Activate();
            });
        }

        public void AddLog(string message)
        {
            // Example: the newest line sits at index 0 as the date and time in the current
            // culture's G format, two spaces, then the message.
            RunOnUIThread(() => _logListBox.Items.Insert(0, string.Format(CultureInfo.CurrentCulture, "{0:G}  {1}", DateTime.Now, message)));
        }

        public void SetProgress(ProgressChangedEventArgs e)
        {
            RunOnUIThread(() =>
            {
                _progressBar.Style = e.Marque ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
                // Example: 130 shows as 100 and -5 as 0; ProgressBar throws for a value outside
                // its Minimum and Maximum.
                _progressBar.Value = Math.Max(0, Math.Min(100, e.Percentage));
            });
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Only a user close is cancelled and turned into Hide; closing for Windows
                // shutdown or through an application exit still goes through.
                e.Cancel = true;
                Hide();
            }

            base.OnFormClosing(e);
        }

        private void CopySelectedLine()
        {
            if (_logListBox.SelectedItem != null)
            {
                Clipboard.SetText(_logListBox.SelectedItem.ToString());
            }
        }

        private void RunOnUIThread(Action action)
        {
            if (InvokeRequired)
            {
                // BeginInvoke returns at once, so the calling thread never waits for the UI;
                // updates run later in the order they were posted.
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
