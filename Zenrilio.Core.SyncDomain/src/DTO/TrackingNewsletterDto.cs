namespace Zenrilio.Core.SyncDomain.DTO
{
    public class TrackingNewsletterDto
    {
        /// <summary>
        /// Zenrilio id of the newsletter entry.
        /// </summary>
        public int ZenrilioId { get; set; }

        public string Email { get; set; }
    }
}
