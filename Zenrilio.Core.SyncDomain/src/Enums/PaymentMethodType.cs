/*
 * A flags enum: None is 0, and both methods combined give 3.
 */
using System;

namespace Zenrilio.Core.SyncDomain.Enums
{
    [Flags]
    public enum PaymentMethodType
    {
        None = 0,
        CardPayment = 1,
        InstallmentPayment = 2
    }
}
