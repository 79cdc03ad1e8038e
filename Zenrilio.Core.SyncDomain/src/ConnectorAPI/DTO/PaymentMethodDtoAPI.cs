/*
 * Payment method row, with its kind, returned by ISyncBaseLocalDB.GetPaymentMethodsToAddUpdate.
 */
using Zenrilio.ConnectorAPI.Enums;

namespace Zenrilio.ConnectorAPI.DTO
{
    public class PaymentMethodDtoAPI : GenericDtoAPI
    {
        public string Name { get; set; }
        public PaymentMethodTypeAPI PaymentMethodType { get; set; }
    }
}
