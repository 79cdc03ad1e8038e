/*
 * Groups changed data for sync: pending orders, changed warehouse and deleted picture ids,
 * newsletter changes, product dimensions and FilloutType values. Its collections are typed as
 * IList.
 */
using System.Collections.Generic;
using Zenrilio.Core.SyncDomain.Enums;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class SyncChangedDataDto
    {
        public PendingOrdersDto PendingOrders { get; set; }
        public IList<int> ChangedWarehouses { get; set; }
        public IList<int> DeletedPictures { get; set; }
        public NewsletterEmailsDto Newsletter { get; set; }
        public IList<TrackingProductDto> Dimensions { get; set; }
        public IList<FilloutType> FilloutTypes { get; set; }
    }
}
