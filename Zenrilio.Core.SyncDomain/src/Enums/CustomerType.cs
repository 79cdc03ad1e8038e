/*
 * Company is 0 and NaturalPerson 1, the same as InvoiceUserTypeEnum.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum CustomerType
    {
        Company,
        NaturalPerson,
    }
}
