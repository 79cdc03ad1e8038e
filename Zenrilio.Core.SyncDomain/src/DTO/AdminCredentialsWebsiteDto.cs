/*
 * Extends the admin credentials with a website and a NIP value.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class AdminCredentialsWebsiteDto : AdminCredentialsDto
    {
        public string Website { get; set; }
        public string NIP { get; set; }
    }
}
