/*
 * Shipping recipient of an order (OrderDtoAPI.ShippingData); _V2 adds a newsletter subscription
 * flag and a list of newsletter tracking ids, which may be null.
 */
using System.Collections.Generic;

namespace Zenrilio.ConnectorAPI.DTO
{
    public class OrderShippingDataDtoAPI
    {
        public string Name { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public AddressDtoAPI Address { get; set; }
    }

    public class OrderShippingDataDtoAPI_V2 : OrderShippingDataDtoAPI
    {
        public bool EmailIsSubscribedInNewsletter { get; set; }
        public IList<int> NewsletterTrackingZenrilioIds { get; set; }
    }
}
