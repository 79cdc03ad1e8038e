/*
 * Maps an API product to the domain ProductDto. Same-named properties are copied through
 * reflection, and then the fields found only on the V2 and V3 shapes of the source are added.
 */
using System.Linq;
using System.Reflection;
using AutoMapper;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.ConnectorAPI.DTO;

namespace Zenrilio.SyncCore.Common.Converters
{
    public class ProductDtoConverter : ITypeConverter<ProductDtoAPI, ProductDto>
    {

        public ProductDto Convert(ProductDtoAPI source, ProductDto destination, ResolutionContext context)
        {
            var productDto = new ProductDto();
            // T is inferred from the declared type ProductDtoAPI, not from the runtime type.
            // Properties declared only on derived versions are therefore not copied here, and the
            // two blocks below fill those in.
            CopyPropertiesTo(source, productDto);

            #region V2

            var v2 = source as ProductDtoAPI_V2;
            if (v2 != null)
            {
                productDto.Width = v2.Width;
                productDto.Height = v2.Height;
                productDto.Depth = v2.Depth;
            }

            #endregion

            #region V3

            var v3 = source as ProductDtoAPI_V3;
            if (v3 != null)
            {
                productDto.ZenrilioProductVariantGroupId = v3.ZenrilioProductVariantGroupId;
            }

            #endregion

            return productDto;
        }

        private void CopyPropertiesTo<T, TU>(T source, TU dest)
        {
            var sourceProps = typeof(T).GetProperties().Where(x => x.CanRead).ToList();
            var destProps = typeof(TU).GetProperties()
                    .Where(x => x.CanWrite)
                    .ToList();

            foreach (var sourceProp in sourceProps)
            {
                if (destProps.Any(x => x.Name == sourceProp.Name))
                {
                    var p = destProps.First(x => x.Name == sourceProp.Name);
                    // Properties are matched by name only, so a shared name with a different
                    // property type makes SetValue throw ArgumentException.
                    p.SetValue(dest, sourceProp.GetValue(source, null), null);
                }
            }

        }
    }
}
