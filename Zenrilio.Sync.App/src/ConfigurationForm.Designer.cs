using System.ComponentModel;
using System.Windows.Forms;

namespace Zenrilio.Sync.App
{
    public partial class ConfigurationForm : Form
    {
        private IContainer components;

        private Label lblInfo;

        private Button btnSave;

        private TextBox tbPassword;

        private Button btnCancel;

        private Label lblErrorMessage;

        private Label lblPassword;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfigurationForm));
            lblInfo = new Label();
            btnSave = new Button();
            tbPassword = new TextBox();
            btnCancel = new Button();
            lblErrorMessage = new Label();
            lblPassword = new Label();
            SuspendLayout();
            lblInfo.Location = new System.Drawing.Point(12, 9);
            lblInfo.Name = "lblInfo";
            lblInfo.Size = new System.Drawing.Size(347, 17);
            lblInfo.TabIndex = 0;
            lblInfo.Text = "Wprowadź hasło Szefa aby uruchomić synchronizator torrorex.";
            btnSave.DialogResult = DialogResult.OK;
            btnSave.Location = new System.Drawing.Point(208, 100);
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(75, 23);
            btnSave.TabIndex = 4;
            btnSave.Text = "OK";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += btnSave_Click;
            tbPassword.Location = new System.Drawing.Point(57, 36);
            tbPassword.Name = "tbPassword";
            tbPassword.PasswordChar = '*';
            tbPassword.Size = new System.Drawing.Size(307, 20);
            tbPassword.TabIndex = 2;
            tbPassword.KeyDown += tbPassword_KeyDown;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(289, 100);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Anuluj";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            lblErrorMessage.AutoSize = true;
            lblErrorMessage.ForeColor = System.Drawing.Color.Red;
            lblErrorMessage.Location = new System.Drawing.Point(12, 71);
            lblErrorMessage.Name = "lblErrorMessage";
            lblErrorMessage.Size = new System.Drawing.Size(29, 13);
            lblErrorMessage.TabIndex = 3;
            lblErrorMessage.Text = "Error";
            lblErrorMessage.Visible = false;
            lblPassword.AutoSize = true;
            lblPassword.Location = new System.Drawing.Point(12, 39);
            lblPassword.Name = "lblPassword";
            lblPassword.Size = new System.Drawing.Size(39, 13);
            lblPassword.TabIndex = 1;
            lblPassword.Text = "Hasło:";
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(376, 136);
            base.ControlBox = false;
            base.Controls.Add(lblPassword);
            base.Controls.Add(lblErrorMessage);
            base.Controls.Add(tbPassword);
            base.Controls.Add(btnSave);
            base.Controls.Add(btnCancel);
            base.Controls.Add(lblInfo);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ConfigurationForm";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            Text = "Synchronizator torrorex - hasło Szefa";
            base.FormClosing += ConfigurationForm_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
