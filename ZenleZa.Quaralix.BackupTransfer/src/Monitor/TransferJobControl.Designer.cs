namespace ZenleZa.Quaralix.BackupTransfer.Monitor
{
    partial class TransferJobControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransferJobControl));
            this.BackupNameLinkLabel = new System.Windows.Forms.LinkLabel();
            this.playPauseButton = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            this.cancelButton = new System.Windows.Forms.Button();
            this.errorMessageLinkLabel = new System.Windows.Forms.Label();
            this.progressBar1 = new ZenleZa.Quaralix.BackupTransfer.Monitor.CaptionedProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // BackupNameLinkLabel
            // 
            this.BackupNameLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.BackupNameLinkLabel.AutoEllipsis = true;
            this.BackupNameLinkLabel.Location = new System.Drawing.Point(0, 8);
            this.BackupNameLinkLabel.Name = "BackupNameLinkLabel";
            this.BackupNameLinkLabel.Size = new System.Drawing.Size(128, 18);
            this.BackupNameLinkLabel.TabIndex = 0;
            this.BackupNameLinkLabel.TabStop = true;
            this.BackupNameLinkLabel.Text = "BackupName";
            this.BackupNameLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.BackupNameLinkLabel_LinkClicked);
            // 
            // playPauseButton
            // 
            this.playPauseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.playPauseButton.ImageIndex = 1;
            this.playPauseButton.ImageList = this.imageList1;
            this.playPauseButton.Location = new System.Drawing.Point(173, 2);
            this.playPauseButton.Name = "playPauseButton";
            this.playPauseButton.Size = new System.Drawing.Size(25, 25);
            this.playPauseButton.TabIndex = 1;
            this.playPauseButton.UseVisualStyleBackColor = true;
            this.playPauseButton.Click += new System.EventHandler(this.playPauseButton_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList1.Images.SetKeyName(0, "PlayHS.png");
            this.imageList1.Images.SetKeyName(1, "PauseHS.png");
            this.imageList1.Images.SetKeyName(2, "RepeatHS.png");
            this.imageList1.Images.SetKeyName(3, "DeleteHS.png");
            this.imageList1.Images.SetKeyName(4, "OK.bmp");
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Location = new System.Drawing.Point(123, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(16, 16);
            this.pictureBox1.TabIndex = 10;
            this.pictureBox1.TabStop = false;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Enabled = false;
            this.cancelButton.ImageIndex = 3;
            this.cancelButton.ImageList = this.imageList1;
            this.cancelButton.Location = new System.Drawing.Point(144, 2);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(25, 25);
            this.cancelButton.TabIndex = 3;
            this.toolTip2.SetToolTip(this.cancelButton, "Anuluj");
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // errorMessageLinkLabel
            // 
            this.errorMessageLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.errorMessageLinkLabel.AutoEllipsis = true;
            this.errorMessageLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.errorMessageLinkLabel.ForeColor = System.Drawing.Color.Red;
            this.errorMessageLinkLabel.Location = new System.Drawing.Point(3, 37);
            this.errorMessageLinkLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.errorMessageLinkLabel.Name = "errorMessageLinkLabel";
            this.errorMessageLinkLabel.Size = new System.Drawing.Size(194, 18);
            this.errorMessageLinkLabel.TabIndex = 2;
            this.errorMessageLinkLabel.TabStop = true;
            this.errorMessageLinkLabel.Text = "linkLabel1";
            this.errorMessageLinkLabel.Visible = false;
            this.errorMessageLinkLabel.Click += new System.EventHandler(this.errorMessageLinkLabel_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Caption = "";
            this.progressBar1.Current = 0D;
            this.progressBar1.Location = new System.Drawing.Point(3, 29);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(2);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(194, 24);
            this.progressBar1.TabIndex = 4;
            this.progressBar1.Total = 100D;
            // 
            // TransferJobControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.errorMessageLinkLabel);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.playPauseButton);
            this.Controls.Add(this.BackupNameLinkLabel);
            this.Name = "TransferJobControl";
            this.Size = new System.Drawing.Size(200, 55);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        internal System.Windows.Forms.LinkLabel BackupNameLinkLabel;
        private System.Windows.Forms.Button playPauseButton;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolTip toolTip2;
        internal CaptionedProgressBar progressBar1;
        private System.Windows.Forms.Label errorMessageLinkLabel;
        private System.Windows.Forms.Button cancelButton;
    }
}
