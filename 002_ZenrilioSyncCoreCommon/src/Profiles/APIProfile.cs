using AutoMapper;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.Core.SyncDomain;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.SyncCore.Common.Converters;
using Zenrilio.SyncCore.Common.ServiceArguments;

namespace Zenrilio.SyncCore.Common.Profiles
{
    /// <summary>
    /// AutoMapper profile that registers every map between the connector API types and the sync
    /// domain types; maps are added through the static Mapper, so they exist once this constructor
    /// has run.
    /// </summary>
    public class APIProfile : Profile
    {
        public APIProfile()
        {

            // Maps from API types into the domain; types with a custom converter skip
            // member-by-member mapping entirely.
            Mapper.CreateMap<AddressDtoAPI, AddressDto>();
            Mapper.CreateMap<CurrencyDtoAPI, CurrencyDto>();
            Mapper.CreateMap<CustomFieldDtoAPI, CustomFieldDto>();
            Mapper.CreateMap<CompanyDtoAPI, CompanyDto>();
            Mapper.CreateMap<DocumentCategoryDtoAPI, DocumentCategoryDto>();
            Mapper.CreateMap<DocumentDtoAPI, DocumentDto>().ConvertUsing<DocumentDtoConverter>();
            Mapper.CreateMap<FeatureDtoAPI, FeatureDto>();
            Mapper.CreateMap<GenericDtoAPI, GenericDto>();
            Mapper.CreateMap<GroupDtoAPI, GroupDto>();
            Mapper.CreateMap<PriceLevelDtoAPI, PriceLevelDto>().ConvertUsing<PriceLevelDtoConverter>();
            Mapper.CreateMap<ProducerDtoAPI, ProducerDto>();
            Mapper.CreateMap<ProductAmountDtoAPI, ProductAmountDto>();
            Mapper.CreateMap<ProductDtoAPI, ProductDto>().ConvertUsing<ProductDtoConverter>();
            Mapper.CreateMap<ProductFeatureDtoAPI, ProductFeatureDto>().ConvertUsing<ProductFeatureDtoConverter>();
            Mapper.CreateMap<ProductPictureDtoAPI, ProductPictureDto>().ConvertUsing<ProductPictureConverterResize>();
            Mapper.CreateMap<ProductPriceDtoAPI, ProductPriceDto>();
            Mapper.CreateMap<VATStakeDtoAPI, VATStakeDto>();
            Mapper.CreateMap<WarehouseDtoAPI, WarehouseDto>();
            Mapper.CreateMap<PaymentMethodDtoAPI, PaymentMethodDto>();
            Mapper.CreateMap<TrackingNewsletterDtoAPI, TrackingNewsletterDto>();
            Mapper.CreateMap<ProductVariantGroupDtoAPI, ProductVariantGroupDto>();
            Mapper.CreateMap<FeatureKeyDtoAPI, FeatureKeyDto>();
            Mapper.CreateMap<FeatureKeyFeatureDtoAPI, FeatureKeyFeatureDto>();
            Mapper.CreateMap<PromotionDtoAPI, PromotionDto>();
            Mapper.CreateMap<PromotionPriceLevelDtoAPI, PromotionPriceLevelDto>();
            Mapper.CreateMap<PromotionProductDtoAPI, PromotionProductDto>();
            Mapper.CreateMap<CustomerDtoAPI, CustomerDto>().ConvertUsing<CustomerDtoConverter>();
            Mapper.CreateMap<DiscountDtoAPI, DiscountDto>();
            Mapper.CreateMap<ProductAttributesOfPriceComparisonSitesDtoAPI, ProductAttributesOfPriceComparisonSitesDto>();
            Mapper.CreateMap<MeasurementUnitDtoAPI, MeasurementUnitDto>();
            Mapper.CreateMap<ProductMeasurementUnitDtoAPI, ProductMeasurementUnitDto>();

            // Only these two domain types also map back to the API in this group; other reverse
            // maps follow below.
            Mapper.CreateMap<IdPair, IdPairAPI>();
            Mapper.CreateMap<AddressDto, AddressDtoAPI>();


            // Conversions to API
            Mapper.CreateMap<OrderDocumentInfoDto, OrderDocumentInfoDtoAPI>();
            Mapper.CreateMap<OrderDto, OrderDtoAPI>().ConvertUsing<OrderDtoAPIConverter>();
            Mapper.CreateMap<OrderItemDto, OrderItemDtoAPI>().ConvertUsing<OrderItemDtoAPIConverter>();
            Mapper.CreateMap<OrderInvoiceDataDto, OrderInvoiceDataDtoAPI_V2>();
            // Requests for the older API type are served by the V2 map, so the returned object is
            // an OrderInvoiceDataDtoAPI_V2; this only works while V2 derives from or is assignable
            // to the older type.
            Mapper.CreateMap<OrderInvoiceDataDto, OrderInvoiceDataDtoAPI>().As<OrderInvoiceDataDtoAPI_V2>();

            Mapper.CreateMap<OrderShippingDataDto, OrderShippingDataDtoAPI_V2>();
            // Same redirection as for invoice data: shipping data always comes out as the V2 type.
            Mapper.CreateMap<OrderShippingDataDto, OrderShippingDataDtoAPI>().As<OrderShippingDataDtoAPI_V2>();

            Mapper.CreateMap<SyncSettingsDto, SyncSettingsDtoAPI_V2>();
            // Settings mapped to the older API type are built through the V2 map.
            Mapper.CreateMap<SyncSettingsDto, SyncSettingsDtoAPI>().As<SyncSettingsDtoAPI_V2>();

            Mapper.CreateMap<StartSyncDto, SyncSettingsDtoAPI_V2>();
            // StartSyncDto is also mapped into the settings API types, with the older target again
            // redirected to V2.
            Mapper.CreateMap<StartSyncDto, SyncSettingsDtoAPI>().As<SyncSettingsDtoAPI_V2>();

            Mapper.CreateMap<TrackingNewsletterDto, TrackingNewsletterDtoAPI>();


            // The member names differ here, so the deployments directory has to be mapped
            // explicitly; without it the API value would stay unset.
            Mapper.CreateMap<SyncLaunchArgs, ServiceArgsDtoAPI>()
                .ForMember(el => el.DeploymentsDirectory, opt => opt.MapFrom(el => el.NexoDeploymentsDirectory));

            Mapper.CreateMap<TrackingProductDto, TrackingProductDtoAPI>();


            Mapper.CreateMap<ProductAttributesOfPriceComparisonSitesDto, ProductAttributesOfPriceComparisonSitesDtoAPI>();
            Mapper.CreateMap<MeasurementUnitDto, MeasurementUnitDtoAPI>();
            Mapper.CreateMap<ProductMeasurementUnitDto, ProductMeasurementUnitDtoAPI>();
        }
    }
}
