/*
 * Bundles the pending work reported for sync: pending orders, changed warehouse ids, deleted
 * picture ids, newsletter changes and products with changed dimensions.
 */
using System.Collections.Generic;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class PendingOperationsDto
    {
        public PendingOrdersDto PendingOrders { get; set; }

        public List<int> ChangedWarehouses { get; set; }

        public List<int> DeletedPictures { get; set; }

        public NewsletterEmailsDto NewsletterEmails { get; set; }

        public List<TrackingProductDto> ChangedDimensions { get; set; }
    }
}
