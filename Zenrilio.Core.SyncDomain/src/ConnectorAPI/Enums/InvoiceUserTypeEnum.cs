namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Same names and numbers as Zenrilio.Core.SyncDomain.DTO.InvoiceUserTypeEnum.
    /// </summary>
    public enum InvoiceUserTypeEnum
    {
        Company = 0,
        NaturalPerson = 1,
    }
}
