/*
 * Carries an administrator login together with a security token.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class AdminCredentialsDto
    {
        public string Login { get; set; }
        public string SecurityToken { get; set; }
    }
}
