/*
 * Newsletter e-mail with its shop id, used by ISyncBaseLocalDB_V3.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class TrackingNewsletterDtoAPI
    {
        public int ZenrilioId { get; set; }
        public string Email { get; set; }
    }
}
