/*
 * Builds the two-field credentials dialog on AuthorizationForm: the constructor adds the fields,
 * the base class calls GetValidationError when OK is pressed and CreateResult after the dialog
 * closes with OK. Setting AuthenticationFailed before showing the dialog makes it open with the
 * rejection message already visible.
 */
namespace Zenrilio.Sync.App.AdminAuthorization
{
    using System;
    using System.Windows.Forms;
    using Zenrilio.Sync.App.Properties;

    /// <summary>
    /// Asks for the shop administrator's e-mail and password.
    /// </summary>
    public class AdminAuthorizationForm : AuthorizationForm<AdminAuthorizationResult>
    {
        private readonly TextBox _emailTextBox;
        private readonly TextBox _passwordTextBox;

        public AdminAuthorizationForm()
        {
            _emailTextBox = AddField("E-mail administratora:", false);
            _passwordTextBox = AddField("Hasło:", true);
        }

        /// <summary>
        /// Set when the previous credentials were rejected, so the dialog says so.
        /// </summary>
        public bool AuthenticationFailed { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (AuthenticationFailed)
            {
                ShowErrorMessage(Resources.AdminAuthorizationForm_WrongAuthenticationData);
            }
        }

        protected override string GetValidationError()
        {
            // A whitespace-only e-mail fails, but the password needs only one character of any
            // kind, so a password of spaces passes.
            if (string.IsNullOrWhiteSpace(_emailTextBox.Text))
            {
                return Resources.AdminAuthorizationForm_EmailIsRequired;
            }

            return string.IsNullOrEmpty(_passwordTextBox.Text) ? Resources.AdminAuthorizationForm_PasswordIsRequired : null;
        }

        protected override AdminAuthorizationResult CreateResult()
        {
            // The e-mail is trimmed; the password is kept exactly as typed, spaces included.
            return new AdminAuthorizationResult(_emailTextBox.Text.Trim(), _passwordTextBox.Text);
        }
    }
}
