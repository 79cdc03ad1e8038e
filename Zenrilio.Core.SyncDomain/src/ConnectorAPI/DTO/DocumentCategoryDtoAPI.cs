/*
 * Document category row that ISyncBaseLocalDB returns for synchronization.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class DocumentCategoryDtoAPI : GenericDtoAPI
    {
        public string Name { get; set; }
        public string SubName { get; set; }
    }
}
