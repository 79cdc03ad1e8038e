/*
 * Maps an API product picture to the domain type and passes its image bytes through ImageResizer
 * on the way. Identity fields are copied before the resize is attempted.
 */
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
        public ProductPictureDto Convert(ProductPictureDtoAPI source, ProductPictureDto destination, ResolutionContext context)
        {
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
                // A null picture skips resizing and stays null.
                productPictureDto.Picture = source.Picture != null ? ImageResizer.Resize(source.Picture) : null;
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                // Any resize failure is logged and the whole DTO is discarded. Code mapping a list
                // of pictures can therefore receive null elements instead of an exception.
                return null;
            }
            return productPictureDto;
        }
        
    }
}
