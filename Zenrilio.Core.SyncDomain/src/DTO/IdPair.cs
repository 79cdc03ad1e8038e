namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// Matches a Subiekt id with its Zenrilio id.
    /// </summary>
    public class IdPair
    {
        public IdPair(int subiektId, int zenrilioId)
        {
            SubiektId = subiektId;
            ZenrilioId = zenrilioId;
        }

        public int SubiektId { get; set; }
        public int ZenrilioId { get; set; }
    }
}
