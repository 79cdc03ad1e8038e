/*
 * Lists pending order ids next to a separate count of pending orders.
 */
using System.Collections.Generic;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class PendingOrdersDto
    {
        public List<int> Orders { get; set; }
        public int NumberOfPendingOrders { get; set; }
    }
}
