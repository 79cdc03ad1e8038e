/*
 * Eight plain string captions, one per custom field, plus the two identifiers inherited from
 * GenericDto; nothing here checks that any name is set or unique.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// Nazwy ośmiu pól własnych towaru (ProductDto.CustomField1..8).
    /// </summary>
    public class CustomFieldDto : GenericDto
    {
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
