/*
 * Generic base for the admin dialogs. The constructor sets up a fixed, always-on-top window with a
 * two-column table; derived constructors call AddField to append caption and text box pairs, and
 * OnLoad appends the error label and buttons after them. Pressing OK runs GetValidationError; only
 * a null result sets DialogResult to OK, which closes the modal dialog, after which
 * GetAuthorizationData asks the derived form for CreateResult.
 */
namespace Zenrilio.Sync.App.AdminAuthorization
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Zenrilio.Sync.App.Properties;

    /// <summary>
    /// Modal dialog that asks for the data of an admin action. The derived form adds its fields and checks
    /// them; OK closes the dialog only when the check passes.
    /// </summary>
    public abstract class AuthorizationForm<TResult> : Form where TResult : class
    {
        private readonly TableLayoutPanel _layout;
        private readonly Label _errorLabel;

        protected AuthorizationForm()
        {
            Text = Resources.MessageBox_Caption_SyncApp;
            Icon = Resources.ZenrilioSyncAppIcon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = true;
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // Two columns make each AddField call fill one row, caption on the left and text box
            // on the right.
            _layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(10), Dock = DockStyle.Fill };
            // Width 360 with height 0 lets long messages wrap onto more lines instead of widening
            // the dialog.
            _errorLabel = new Label { AutoSize = true, ForeColor = Color.Red, Visible = false, MaximumSize = new Size(360, 0) };
            Controls.Add(_layout);
        }

        /// <summary>
        /// Shows the dialog. Returns null when it is cancelled or closed.
        /// </summary>
        public TResult GetAuthorizationData()
        {
            // CreateResult runs after ShowDialog returns, while the text boxes still hold the
            // entered text; Cancel or the title bar close button give a result other than OK,
            // hence null.
            return ShowDialog() == DialogResult.OK ? CreateResult() : null;
        }

        protected abstract TResult CreateResult();

        /// <summary>
        /// Returns the message for the first wrong field, or null when all are right.
        /// </summary>
        protected abstract string GetValidationError();

        protected TextBox AddField(string caption, bool password)
        {
            var textBox = new TextBox { Width = 240, UseSystemPasswordChar = password };
            _layout.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            _layout.Controls.Add(textBox);
            return textBox;
        }

        protected void ShowErrorMessage([Localizable(true)] string message)
        {
            _errorLabel.Text = message;
            _errorLabel.Visible = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            var okButton = new Button { Text = "OK" };
            // Cancel closes through its own DialogResult, while OK has none and closes only when
            // Accept sets the form's DialogResult.
            var cancelButton = new Button { Text = "Anuluj", DialogResult = DialogResult.Cancel };
            okButton.Click += (sender, args) => Accept();
            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);
            // Added at load rather than in the constructor because derived fields are added after
            // the base constructor has run; this keeps the error label and buttons below every
            // field.
            _layout.Controls.Add(_errorLabel);
            _layout.SetColumnSpan(_errorLabel, 2);
            _layout.Controls.Add(buttons);
            _layout.SetColumnSpan(buttons, 2);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            base.OnLoad(e);
        }

        private void Accept()
        {
            string error = GetValidationError();
            if (error != null)
            {
                ShowErrorMessage(error);
                return;
            }

            // Setting DialogResult on a modal form closes it; on a validation error the form stays
            // open with the message shown.
            DialogResult = DialogResult.OK;
        }
    }
}
