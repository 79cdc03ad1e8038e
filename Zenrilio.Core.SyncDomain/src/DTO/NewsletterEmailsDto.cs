/*
 * Splits newsletter entries into lists of subscribed and unsubscribed addresses.
 */
using System.Collections.Generic;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class NewsletterEmailsDto
    {
        public List<TrackingNewsletterDto> Subscribed { get; set; }

        public List<TrackingNewsletterDto> Unsubscribed { get; set; }
    }
}
