namespace Zenrilio.ConnectorAPI.DTO
{
    /// <summary>
    /// ERP id and shop id of one synchronized entity, as the Mark*Updated methods take them.
    /// </summary>
    public class IdPairAPI
    {
        public IdPairAPI(int subiektId, int zenrilioId)
        {
            SubiektId = subiektId;
            ZenrilioId = zenrilioId;
        }

        public int SubiektId { get; set; }
        public int ZenrilioId { get; set; }
    }
}
