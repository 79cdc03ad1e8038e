/*
 * Offers an update download and fetches the installer from the given URI to the given file path
 * with a WebClient. The download starts only when the Download button is pressed. Progress events
 * fill the bar and a kilobyte label. When the download finishes, the form closes with OK on
 * success, or with Cancel when the download was cancelled or failed.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Windows.Forms;
using Zenrilio.Sync.App.Properties;

namespace Zenrilio.Sync.App
{
    public partial class DownloadForm : Form
    {
        private readonly Uri _msiUrl;

        private readonly string _fileName;

        private readonly WebClient _webClient;

        public DownloadForm(Uri msiUri, string fileName)
        {
            InitializeComponent();
            // Activate on Shown, together with TopMost, brings the form to the front.
            base.Shown += DownloadForm_Shown;
            TopMost = true;
            ShowInTaskbar = true;
            _msiUrl = msiUri;
            _fileName = fileName;
            _webClient = new WebClient();
            _webClient.DownloadFileCompleted += DownloadCompleted;
            _webClient.DownloadProgressChanged += DownloadProgressChanged;
        }

        private void DownloadForm_Shown(object sender, EventArgs e)
        {
            Activate();
        }

        private void DownloadBtn_Click(object sender, EventArgs e)
        {
            InfoLbl.Text = Resources.DownloadForm_DownloadingUpdateInfo;
            // The download is asynchronous, so the UI keeps running. The button is then disabled
            // because a second download on the same WebClient while one is running throws.
            _webClient.DownloadFileAsync(_msiUrl, _fileName);
            DownloadBtn.Enabled = false;
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadProgressBar.Value = e.ProgressPercentage;
            // Integer division drops the remainder: 1536 bytes shows as 1 KB.
            DownloadInfoLbl.Text = string.Format(CultureInfo.CurrentCulture, Resources.DownloadForm_DownloadProgressInfoFormat, e.BytesReceived / 1024, e.TotalBytesToReceive / 1024);
        }

        private void DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // An error is treated the same as a cancel, so the caller only sees Cancel.
            if (e.Cancelled || e.Error != null)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
            Close();
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            // Cancelling makes the completion handler run with Cancelled set, and that handler
            // closes the form.
            _webClient.CancelAsync();
        }
    }
}
