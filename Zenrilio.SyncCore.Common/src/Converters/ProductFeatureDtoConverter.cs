/*
 * Maps an API product feature to the domain type, taking ZenrilioFeatureKeyId only when the source
 * is a ProductFeatureDtoAPI_V2.
 */
using AutoMapper;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.Core.SyncDomain.DTO;

namespace Zenrilio.SyncCore.Common.Converters
{
    public class ProductFeatureDtoConverter : ITypeConverter<ProductFeatureDtoAPI, ProductFeatureDto>
    {
        public ProductFeatureDto Convert(ProductFeatureDtoAPI source, ProductFeatureDto destination, ResolutionContext context)
        {
            var productFeatureDto = new ProductFeatureDto()
            {
                SubiektId = source.SubiektId,
                ZenrilioId = source.ZenrilioId,
                ZenrilioProductId = source.ZenrilioProductId,
                ZenrilioFeatureId = source.ZenrilioFeatureId
            };

            // For a plain ProductFeatureDtoAPI, the key id keeps the default that
            // ProductFeatureDto gives it. The destination argument is ignored in both cases.
            var sourceV2 = source as ProductFeatureDtoAPI_V2;
            if (sourceV2 != null)
            {
                productFeatureDto.ZenrilioFeatureKeyId = sourceV2.ZenrilioFeatureKeyId;
            }

            return productFeatureDto;
        }
        
    }
}
