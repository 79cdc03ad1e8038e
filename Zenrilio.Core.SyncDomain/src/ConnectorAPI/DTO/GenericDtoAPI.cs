namespace Zenrilio.ConnectorAPI.DTO
{
    /// <summary>
    /// Base of the entity transfer objects: the ERP id and the shop id (null until the shop has the entity).
    /// </summary>
    public class GenericDtoAPI
    {
        public int SubiektId { get; set; }
        public int? ZenrilioId { get; set; }
    }
}
