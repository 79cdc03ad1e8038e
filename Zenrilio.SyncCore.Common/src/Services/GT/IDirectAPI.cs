/*
 * Takes Zenrilio and Subiekt id pairs together with a sync time for the discounts being marked.
 */
using Zenrilio.ConnectorAPI.DTO;
using System;
using System.Collections.Generic;

namespace Zenrilio.SyncCore.Common.Services.GT
{
    public interface IDirectAPI
    {
        void MarkDiscountsUpdated(IList<IdPairAPI> zenrilioIds, DateTime syncTime);
    }
}
