/*
 * Adds a website value to the email and password, for the attach-to-existing-website action.
 */
namespace Zenrilio.Sync.App.AdminAuthorization
{
    public class AdminAuthorizationWebsiteResult : AdminAuthorizationResult
    {
        public AdminAuthorizationWebsiteResult(string email, string password, string website)
            : base(email, password)
        {
            Website = website;
        }

        public string Website { get; private set; }
    }
}
