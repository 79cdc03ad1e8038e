/*
 * A three-field variant of the credentials dialog that also collects a website address.
 * GetValidationError checks the fields in order and returns the first message it finds, so the
 * user sees one error at a time. CreateResult reads the text boxes again and trims the e-mail and
 * address itself, since the trimmed copies made during validation are local to that method.
 */
namespace Zenrilio.Sync.App.AdminAuthorization
{
    using System;
    using System.Net.Mail;
    using System.Windows.Forms;
    using Zenrilio.Sync.App.Properties;

    /// <summary>
    /// Asks for the shop administrator's e-mail and password and the address of the website to attach.
    /// </summary>
    public class AdminAuthorizationWebsiteForm : AuthorizationForm<AdminAuthorizationWebsiteResult>
    {
        private readonly TextBox _emailTextBox;
        private readonly TextBox _passwordTextBox;
        private readonly TextBox _websiteTextBox;

        public AdminAuthorizationWebsiteForm()
        {
            _emailTextBox = AddField("E-mail administratora:", false);
            _passwordTextBox = AddField("Hasło:", true);
            _websiteTextBox = AddField("Adres witryny:", false);
        }

        protected override string GetValidationError()
        {
            string email = _emailTextBox.Text.Trim();
            string website = _websiteTextBox.Text.Trim();
            if (email.Length == 0)
            {
                return Resources.AdminAuthorizationWebsiteForm_EmailIsRequired;
            }

            if (!IsEmail(email))
            {
                return Resources.AdminAuthorizationWebsiteForm_EmailIsIncorrect;
            }

            // Unlike the e-mail, the password is not trimmed, so a password of only spaces counts
            // as given.
            if (_passwordTextBox.Text.Length == 0)
            {
                return Resources.AdminAuthorizationWebsiteForm_PasswordIsRequired;
            }

            if (website.Length == 0)
            {
                return Resources.AdminAuthorizationWebsiteForm_WebsiteAddressIsRequired;
            }

            // An address without a scheme ("sklep.pl") is taken as a host name.
            Uri uri;
            bool isWebsite = Uri.TryCreate(website.Contains("://") ? website : "http://" + website, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) && uri.Host.Contains(".");
            return isWebsite ? null : Resources.AdminAuthorizationWebsiteForm_WebsiteAddressIsIncorrect;
        }

        protected override AdminAuthorizationWebsiteResult CreateResult()
        {
            return new AdminAuthorizationWebsiteResult(_emailTextBox.Text.Trim(), _passwordTextBox.Text, _websiteTextBox.Text.Trim());
        }

        private static bool IsEmail(string text)
        {
            try
            {
                return new MailAddress(text).Address == text;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
