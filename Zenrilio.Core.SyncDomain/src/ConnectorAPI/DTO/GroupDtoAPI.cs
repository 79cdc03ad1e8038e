/*
 * Group row returned by ISyncBaseLocalDB.GetGroupsToAddUpdate.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class GroupDtoAPI : GenericDtoAPI
    {
        public string Name { get; set; }
    }
}
