/*
 * NotPaid is 0, so an unset payment status reads as unpaid.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum DocumentPaymentStatus
    {
        NotPaid,
        Paid
    }
}
