/*
 * Email and password pair set only by the constructor and read-only outside the class.
 */
namespace Zenrilio.Sync.App.AdminAuthorization
{
    public class AdminAuthorizationResult
    {
        public AdminAuthorizationResult(string email, string password)
        {
            Email = email;
            Password = password;
        }

        public string Email { get; private set; }

        public string Password { get; private set; }
    }
}
