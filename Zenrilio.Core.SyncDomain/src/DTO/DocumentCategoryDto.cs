/*
 * Names a document category by a Name and a secondary SubName.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class DocumentCategoryDto : GenericDto
    {
        public string Name { get; set; }
        public string SubName { get; set; }
    }
}
