/*
 * Company is 0 and NaturalPerson 1, the same numbering as CustomerType.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public enum InvoiceUserTypeEnum
    {
        Company,
        NaturalPerson,
    }
}
