namespace Zenrilio.ConnectorAPI.DTO
{
    /// <summary>
    /// No validation: Symbol, Units and IsActive pass through as received.
    /// </summary>
    public class CurrencyDtoAPI : GenericDtoAPI
    {
        public string Symbol { get; set; }
        public string Name { get; set; }
        public int Units { get; set; }
        public bool IsActive { get; set; }
    }
}
