using AutoMapper;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.ConnectorAPI.DTO;
using System;
using log4net;
using Zenrilio.Core.Infrastructure.ExtensionMethods;
using Zenrilio.Core.SyncDomain.ImageProcessing;


namespace Zenrilio.SyncCore.Common.Converters
{
    public class ProductPictureConverterResize : ITypeConverter<ProductPictureDtoAPI, ProductPictureDto>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ProductPictureConverterResize));
        /// <summary>
        /// The explicit cast throws InvalidCastException for a wrong source type, instead of
        /// yielding null as the other converters do.
        /// </summary>
        public ProductPictureDto Convert(ProductPictureDtoAPI sourceValue, ProductPictureDto destination, ResolutionContext context)
        {
            var source = (ProductPictureDtoAPI)sourceValue;
            var productPictureDto = new ProductPictureDto()
            {
                ZenrilioId = source.ZenrilioId,
                ZenrilioProductId = source.ZenrilioProductId,
                FileName = source.FileName,
                IsMain = source.IsMain,
                SubiektId = source.SubiektId
            };
            try
            {
                // A null picture stays null and is not resized.
                productPictureDto.Picture = source.Picture != null ? ImageResizer.Resize(source.Picture) : null;
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                // A failed resize is logged and the whole picture is dropped: the caller receives
                // null, not a DTO without its picture.
                return null;
            }
            return productPictureDto;
        }
        
    }
}
