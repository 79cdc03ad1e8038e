/*
 * None is 0 and the default; the two order kinds are 1 and 2.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum StartingDocumentType
    {
        None,
        OrderWithoutStatesReservation,
        OrderWithStatesReservation,
    }
}
