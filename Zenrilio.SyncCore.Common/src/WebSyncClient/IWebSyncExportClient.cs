/*
 * Contract for export calls: one fetches order DTOs for a list of ids; four Mark calls take id
 * lists or a fillout type and return nothing.
 */
using System.Collections.Generic;
using Zenrilio.Core.SyncDomain;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.Core.SyncDomain.Enums;
using RestSharp;

namespace Zenrilio.SyncCore.Common.WebSyncClient
{

    public interface IWebSyncExportClient
    {
        List<OrderDto> GetOrders(IList<int> ids);
        void MarkDeletedPictures(IList<int> toDel);
        void MarkChangedNewsletterEmails(IList<int> changedNewsletterEmailsZenrilioIds);
        void MarkChangedDimensions(IList<int> changedDimensions);
        void MarkFilloutDone(FilloutType filloutType);
    }

}
