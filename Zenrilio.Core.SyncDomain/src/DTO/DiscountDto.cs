/*
 * Describes a named discount with a DiscountType and an optional percent and amount, both
 * nullable.
 */
using System;
using Zenrilio.Core.SyncDomain.Enums;

namespace Zenrilio.Core.SyncDomain.DTO
{
    public class DiscountDto : GenericDto
    {
        public string Name { get; set; }

        public DiscountType DiscountType { get; set; }

        public Decimal? Percent { get; set; }

        public Decimal? Amount { get; set; }
    }
}
