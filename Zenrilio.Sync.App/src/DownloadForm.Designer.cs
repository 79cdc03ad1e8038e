using System.ComponentModel;
using System.Windows.Forms;

namespace Zenrilio.Sync.App
{
    public partial class DownloadForm : Form
    {
        private IContainer components;

        private Button CancelBtn;

        private Button DownloadBtn;

        private ProgressBar DownloadProgressBar;

        private Label InfoLbl;

        private Label DownloadInfoLbl;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                _webClient.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DownloadForm));
            CancelBtn = new Button();
            DownloadBtn = new Button();
            DownloadProgressBar = new ProgressBar();
            InfoLbl = new Label();
            DownloadInfoLbl = new Label();
            SuspendLayout();
            CancelBtn.DialogResult = DialogResult.Cancel;
            CancelBtn.Location = new System.Drawing.Point(355, 104);
            CancelBtn.Name = "CancelBtn";
            CancelBtn.Size = new System.Drawing.Size(75, 23);
            CancelBtn.TabIndex = 0;
            CancelBtn.Text = "Anuluj";
            CancelBtn.UseVisualStyleBackColor = true;
            CancelBtn.Click += CancelBtn_Click;
            DownloadBtn.Location = new System.Drawing.Point(274, 104);
            DownloadBtn.Name = "DownloadBtn";
            DownloadBtn.Size = new System.Drawing.Size(75, 23);
            DownloadBtn.TabIndex = 1;
            DownloadBtn.Text = "Pobierz";
            DownloadBtn.UseVisualStyleBackColor = true;
            DownloadBtn.Click += DownloadBtn_Click;
            DownloadProgressBar.Location = new System.Drawing.Point(12, 34);
            DownloadProgressBar.Name = "DownloadProgressBar";
            DownloadProgressBar.Size = new System.Drawing.Size(418, 23);
            DownloadProgressBar.TabIndex = 2;
            InfoLbl.AutoSize = true;
            InfoLbl.Location = new System.Drawing.Point(12, 9);
            InfoLbl.Name = "InfoLbl";
            InfoLbl.Size = new System.Drawing.Size(263, 13);
            InfoLbl.TabIndex = 3;
            InfoLbl.Text = "Synchronizator torrorex wymaga pobrania aktualizacji.";
            DownloadInfoLbl.AutoSize = true;
            DownloadInfoLbl.Location = new System.Drawing.Point(12, 72);
            DownloadInfoLbl.Name = "DownloadInfoLbl";
            DownloadInfoLbl.Size = new System.Drawing.Size(0, 13);
            DownloadInfoLbl.TabIndex = 4;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(442, 139);
            base.Controls.Add(DownloadInfoLbl);
            base.Controls.Add(InfoLbl);
            base.Controls.Add(DownloadProgressBar);
            base.Controls.Add(DownloadBtn);
            base.Controls.Add(CancelBtn);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "DownloadForm";
            base.ShowInTaskbar = false;
            Text = "Synchronizator torrorex - aktualizacja";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
