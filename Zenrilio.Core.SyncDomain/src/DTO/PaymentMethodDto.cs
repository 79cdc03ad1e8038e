/*
 * Names a payment method and tags it with a PaymentMethodType.
 */
using Zenrilio.Core.SyncDomain.Enums;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class PaymentMethodDto : GenericDto
    {
        public string Name { get; set; }

        public PaymentMethodType PaymentMethodType { get; set; }
    }
}
