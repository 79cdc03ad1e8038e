/*
 * Carries a website's name, address, admin email and whether the agreement was signed.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class StartSyncDto
    {
        public string WebsiteName { get; set; }

        public string WebsiteAddress { get; set; }

        public string WebsiteAdminEmail { get; set; }

        public bool AgreementSigned { get; set; }
    }
}
