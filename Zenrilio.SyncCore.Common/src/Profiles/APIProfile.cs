/*
 * Declares the AutoMapper maps that turn connector API objects into sync domain objects and,
 * further down, domain objects back into API objects. Most pairs are matched member by member by
 * name. Pairs with ConvertUsing hand the whole conversion to a converter class, and the older API
 * types are redirected to their V2 maps with As. Map calls pick a map by source and destination
 * type once the profile is part of the mapper configuration.
 */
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
    /// domain types; ModuleInitializer adds it to the static Mapper.
    /// </summary>
    public class APIProfile : Profile
    {
        public APIProfile()
        {

            CreateMap<AddressDtoAPI, AddressDto>();
            CreateMap<CurrencyDtoAPI, CurrencyDto>();
            CreateMap<CustomFieldDtoAPI, CustomFieldDto>();
            CreateMap<CompanyDtoAPI, CompanyDto>();
            CreateMap<DocumentCategoryDtoAPI, DocumentCategoryDto>();
            // ConvertUsing replaces member matching for this pair entirely: DocumentDtoConverter
            // builds the DocumentDto, so new members must be handled in the converter, not here;
            // the same holds for every other ConvertUsing line.
            CreateMap<DocumentDtoAPI, DocumentDto>().ConvertUsing<DocumentDtoConverter>();
            CreateMap<FeatureDtoAPI, FeatureDto>();
            CreateMap<GenericDtoAPI, GenericDto>();
            CreateMap<GroupDtoAPI, GroupDto>();
            CreateMap<PriceLevelDtoAPI, PriceLevelDto>().ConvertUsing<PriceLevelDtoConverter>();
            CreateMap<ProducerDtoAPI, ProducerDto>();
            CreateMap<ProductAmountDtoAPI, ProductAmountDto>();
            CreateMap<ProductDtoAPI, ProductDto>().ConvertUsing<ProductDtoConverter>();
            CreateMap<ProductFeatureDtoAPI, ProductFeatureDto>().ConvertUsing<ProductFeatureDtoConverter>();
            CreateMap<ProductPictureDtoAPI, ProductPictureDto>().ConvertUsing<ProductPictureConverterResize>();
            CreateMap<ProductPriceDtoAPI, ProductPriceDto>();
            CreateMap<VATStakeDtoAPI, VATStakeDto>();
            CreateMap<WarehouseDtoAPI, WarehouseDto>();
            CreateMap<PaymentMethodDtoAPI, PaymentMethodDto>();
            CreateMap<TrackingNewsletterDtoAPI, TrackingNewsletterDto>();
            CreateMap<ProductVariantGroupDtoAPI, ProductVariantGroupDto>();
            CreateMap<FeatureKeyDtoAPI, FeatureKeyDto>();
            CreateMap<FeatureKeyFeatureDtoAPI, FeatureKeyFeatureDto>();
            CreateMap<PromotionDtoAPI, PromotionDto>();
            CreateMap<PromotionPriceLevelDtoAPI, PromotionPriceLevelDto>();
            CreateMap<PromotionProductDtoAPI, PromotionProductDto>();
            CreateMap<CustomerDtoAPI, CustomerDto>().ConvertUsing<CustomerDtoConverter>();
            CreateMap<DiscountDtoAPI, DiscountDto>();
            CreateMap<ProductAttributesOfPriceComparisonSitesDtoAPI, ProductAttributesOfPriceComparisonSitesDto>();
            CreateMap<MeasurementUnitDtoAPI, MeasurementUnitDto>();
            CreateMap<ProductMeasurementUnitDtoAPI, ProductMeasurementUnitDto>();

            // IdPair and AddressDto are also mapped toward the API, so these shapes can travel in
            // both directions.
            CreateMap<IdPair, IdPairAPI>();
            CreateMap<AddressDto, AddressDtoAPI>();


            // Conversions to API
            CreateMap<OrderDocumentInfoDto, OrderDocumentInfoDtoAPI>();
            CreateMap<OrderDto, OrderDtoAPI>().ConvertUsing<OrderDtoAPIConverter>();
            CreateMap<OrderItemDto, OrderItemDtoAPI>().ConvertUsing<OrderItemDtoAPIConverter>();
            CreateMap<OrderInvoiceDataDto, OrderInvoiceDataDtoAPI_V2>();
            // As makes a request for OrderInvoiceDataDtoAPI create an OrderInvoiceDataDtoAPI_V2
            // through the map above, so callers asking for the older type still receive V2 data;
            // V2 must be assignable to the older type. The shipping and sync-settings pairs below
            // follow the same pattern.
            CreateMap<OrderInvoiceDataDto, OrderInvoiceDataDtoAPI>().As<OrderInvoiceDataDtoAPI_V2>();

            CreateMap<OrderShippingDataDto, OrderShippingDataDtoAPI_V2>();
            CreateMap<OrderShippingDataDto, OrderShippingDataDtoAPI>().As<OrderShippingDataDtoAPI_V2>();

            CreateMap<SyncSettingsDto, SyncSettingsDtoAPI_V2>();
            CreateMap<SyncSettingsDto, SyncSettingsDtoAPI>().As<SyncSettingsDtoAPI_V2>();

            // StartSyncDto produces the same API settings types as SyncSettingsDto, each source
            // with its own name-based map.
            CreateMap<StartSyncDto, SyncSettingsDtoAPI_V2>();
            CreateMap<StartSyncDto, SyncSettingsDtoAPI>().As<SyncSettingsDtoAPI_V2>();

            CreateMap<TrackingNewsletterDto, TrackingNewsletterDtoAPI>();


            // DeploymentsDirectory is filled from NexoDeploymentsDirectory because the names
            // differ; the other members still match by name.
            CreateMap<SyncLaunchArgs, ServiceArgsDtoAPI>()
                .ForMember(el => el.DeploymentsDirectory, opt => opt.MapFrom(el => el.NexoDeploymentsDirectory));

            CreateMap<TrackingProductDto, TrackingProductDtoAPI>();


            CreateMap<ProductAttributesOfPriceComparisonSitesDto, ProductAttributesOfPriceComparisonSitesDtoAPI>();
            CreateMap<MeasurementUnitDto, MeasurementUnitDtoAPI>();
            CreateMap<ProductMeasurementUnitDto, ProductMeasurementUnitDtoAPI>();
        }
    }
}
