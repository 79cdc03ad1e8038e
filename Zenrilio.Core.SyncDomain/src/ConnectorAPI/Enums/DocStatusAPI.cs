namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Stored as an int in fnx_DocSynch (MarkDocuments) and read back by the documents view. The first
    /// three carry the numbers of Zenrilio.Core.SyncDomain.Enums.DocStatus (Default, IssuingOK, IssuingError),
    /// which AutoMapper maps by value; 3 (Deleted) has no counterpart here.
    /// </summary>
    public enum DocStatusAPI
    {
        Undefined = 0,
        Excecuted = 1,
        Error = 2,
        Zatwierdzony = 4,
        Zrealizowany = 5,
    }
}
