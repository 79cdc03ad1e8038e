/*
 * Delivery contact and address for an order, plus the newsletter flag;
 * NewsletterTrackingZenrilioIds is not created here, so it may be null.
 */
using System.Collections.Generic;

namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// Dane dostawy zamówienia wraz ze zgodą na newsletter.
    /// </summary>
    public class OrderShippingDataDto
    {
        public string Name { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public AddressDto Address { get; set; }
        public bool EmailIsSubscribedInNewsletter { get; set; }
        public IList<int> NewsletterTrackingZenrilioIds { get; set; }
    }
}
