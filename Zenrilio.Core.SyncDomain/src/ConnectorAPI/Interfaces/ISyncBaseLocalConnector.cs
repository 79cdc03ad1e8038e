using System.Collections.Generic;
using Zenrilio.ConnectorAPI.DTO;

namespace Zenrilio.ConnectorAPI.Interfaces
{
    /// <summary>
    /// A connector's writer into the ERP: turns shop orders into ERP documents.
    /// </summary>
    public interface ISyncBaseLocalConnector
    {
        void Initialize(ServiceArgsDtoAPI serviceArgs, ISyncBaseLocalDB localDB, string normalKhSymbolPrefix, string oneTimeKhSymbolPrefix);
        void ProcessOrders(IList<OrderDtoAPI> orders, ServiceArgsDtoAPI serviceArgs);
    }

    /// <summary>
    /// Newsletter subscriptions from the shop.
    /// </summary>
    public interface ISyncBaseLocalConnector_V2 : ISyncBaseLocalConnector
    {
        void ProcessSubscribedNewsletterEmails(IList<TrackingNewsletterDtoAPI> subscribedEmails);
        void ProcessUnsubscribedNewsletterEmails(IList<TrackingNewsletterDtoAPI> unsubscribedEmails);
    }
}
