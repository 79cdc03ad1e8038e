/*
 * Builds a core CustomerDto from an API customer object for AutoMapper, copying the shared fields
 * one by one and mapping the nested address through AutoMapper's static Mapper. Type checks then
 * copy the fields that only the V2 and V3 API classes carry, so the result holds every field the
 * incoming version had.
 */
using Zenrilio.ConnectorAPI.DTO;
using AutoMapper;
using Zenrilio.Core.SyncDomain.DTO;
using System;

namespace Zenrilio.SyncCore.Common.Converters
{
    public class CustomerDtoConverter : ITypeConverter<CustomerDtoAPI, CustomerDto>
    {
        /// <summary>
        /// The destination argument is never read, and each call returns a newly built CustomerDto.
        /// </summary>
        public CustomerDto Convert(CustomerDtoAPI apiObj, CustomerDto destination, ResolutionContext context)
        {
            // A null source fails on the first property read.
            var coreObj = new CustomerDto
            {
                SubiektId = apiObj.SubiektId,
                ZenrilioId = apiObj.ZenrilioId,
                CustomerType = apiObj.CustomerType,
                Name = apiObj.Name,
                FullName = apiObj.FullName,
                Symbol = apiObj.Symbol,
                NIP = apiObj.NIP,
                REGON = apiObj.REGON,
                PhoneNumber = apiObj.PhoneNumber,
                Email = apiObj.Email,
                Address = Mapper.Map<AddressDtoAPI, AddressDto>(apiObj.Address)
            };

            // These are separate if statements, not else-if, so an object that matches both types
            // gets both ids copied.
            if (apiObj is CustomerDtoAPI_V2 apiObjV2)
            {                
                coreObj.ZenrilioDefaultDiscountId = apiObjV2.ZenrilioDefaultDiscountId;
            }

            if (apiObj is CustomerDtoAPI_V3 apiObjV3)
            {
                coreObj.ZenrilioPersonalPriceLevelId = apiObjV3.ZenrilioPersonalPriceLevelId;
            }
            return coreObj;
        }
    }
}
