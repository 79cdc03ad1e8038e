/*
 * Shop status passed to ISyncBaseLocalDB.ProcessWebsiteInfo: a count of pending orders.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class WebsiteInfoDtoAPI
    {
        public int NumberOfPendingOrders { get; set; }
    }
}
