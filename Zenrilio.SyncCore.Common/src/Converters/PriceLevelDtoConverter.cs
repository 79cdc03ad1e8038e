/*
 * Maps an API price level back to the domain type, reading Status only from the V2 shape of the
 * source.
 */
using AutoMapper;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.Core.SyncDomain.Enums;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;


namespace Zenrilio.SyncCore.Common.Converters
{
    public class PriceLevelDtoConverter : ITypeConverter<PriceLevelDtoAPI, PriceLevelDto>
    {
        public PriceLevelDto Convert(PriceLevelDtoAPI source, PriceLevelDto destination, ResolutionContext context)
        {
            // Status starts as Active, so a source that is a plain PriceLevelDtoAPI rather than a
            // PriceLevelDtoAPI_V2 ends up Active.
            var priceLevelDto = new PriceLevelDto
            {
                SubiektId = source.SubiektId,
                ZenrilioId = source.ZenrilioId,
                Name = source.Name,
                Status = PriceLevelStatus.Active
            };
            var sourceV2 = source as PriceLevelDtoAPI_V2;
            if (sourceV2 != null)
            {
                // This enum conversion goes through the static Mapper, which needs a
                // PriceLevelStatusAPI map registered.
                priceLevelDto.Status = Mapper.Map<PriceLevelStatusAPI, PriceLevelStatus>(sourceV2.Status);
            }
            return priceLevelDto;
        }
        
    }
}
