namespace Zenrilio.ConnectorAPI.DTO
{
    /// <summary>
    /// Names of the eight custom product fields.
    /// </summary>
    public class CustomFieldDtoAPI : GenericDtoAPI
    {
        /// <summary>
        /// Positional: NameN labels slot N of the eight custom product fields.
        /// </summary>
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Name3 { get; set; }
        public string Name4 { get; set; }
        public string Name5 { get; set; }
        public string Name6 { get; set; }
        public string Name7 { get; set; }
        public string Name8 { get; set; }
    }
}
