/*
 * Shows a password dialog, stores the entered password in the SyncLaunchArgs passed by the caller,
 * and closes with OK. Both the OK button and Enter in the password box go through Save. A closing
 * guard keeps the dialog open while the box is blank, unless Cancel was pressed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zenrilio.Sync.App.Properties;
using Zenrilio.SyncCore.Common.ServiceArguments;

namespace Zenrilio.Sync.App
{
    public partial class ConfigurationForm : Form
    {
        /// <summary>
        /// Save writes the entered password into this object.
        /// </summary>
        private SyncLaunchArgs _launchArguments;

        /// <summary>
        /// Set only by the Cancel button, so that FormClosing lets the dialog close with an empty
        /// password.
        /// </summary>
        private bool _cancel;

        public ConfigurationForm(SyncLaunchArgs launchArguments, bool afterWrongPassword = false)
        {
            _launchArguments = launchArguments;
            _cancel = false;
            InitializeComponent();
            TopMost = true;
            base.ActiveControl = tbPassword;
            // When the dialog is reopened after a rejected password, the error shows straight
            // away.
            if (afterWrongPassword)
            {
                ShowErrorMessage(Resources.ConfigurationForm_BossPasswordIsIncorrect);
            }
            else
            {
                HideErrorMessage();
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            Save();
        }

        private void tbPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                Save();
            }
        }

        private void HideErrorMessage()
        {
            lblErrorMessage.Visible = false;
        }

        private void ShowErrorMessage([Localizable(true)] string message)
        {
            lblErrorMessage.Text = message;
            lblErrorMessage.Visible = true;
        }

        private void Save()
        {
            // A password of only spaces counts as empty.
            if (string.IsNullOrWhiteSpace(tbPassword.Text))
            {
                ShowErrorMessage(Resources.ConfigurationForm_BossPasswordIsRequired);
                return;
            }
            HideErrorMessage();
            _launchArguments.SubiektUserPass = tbPassword.Text;
            // The form may still be open here, because the OK button also has DialogResult.OK set.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            _cancel = true;
            Close();
        }

        private void ConfigurationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This blocks every attempt to close while the box is blank. That includes the close
            // that the OK button's DialogResult starts after Save has shown its error.
            if (string.IsNullOrWhiteSpace(tbPassword.Text) && !_cancel)
            {
                e.Cancel = true;
            }
        }
    }
}
