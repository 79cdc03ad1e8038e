/*
 * Registers the AutoMapper profiles and maps a mixed list to domain customers: one base connector
 * customer DTO and one of its _V3 subtype. The test checks that each element is converted
 * according to its runtime type. The collection attribute keeps it out of parallel runs with other
 * tests that use the static mapper.
 */
using System.Collections.Generic;
using AutoMapper;
using Xunit;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.SyncCore.Common;

namespace Zenrilio.Tests.Part002
{
    [Collection("AutoMapper")]
    public class MappingTests
    {
        [Fact]
        public void VersionedConnectorCustomersMapToDomainCustomersThroughTheConverter()
        {
            new ModuleInitializer().RegisterProfiles();
            var fromConnector = new List<CustomerDtoAPI>
            {
                new CustomerDtoAPI { SubiektId = 1, Name = "Stary", Address = new AddressDtoAPI { City = "Kraków", PostCode = "30-001" } },
                new CustomerDtoAPI_V3 { SubiektId = 2, ZenrilioId = 20, Name = "Nowy", NIP = "123", ZenrilioDefaultDiscountId = 5, ZenrilioPersonalPriceLevelId = 7 }
            };

            // The list is declared as the base type, so the _V3 fields can only arrive if the
            // mapping looks at each item's actual type.
            var customers = Mapper.Map<IList<CustomerDto>>(fromConnector);

            Assert.Equal(2, customers.Count);
            Assert.Equal("Stary", customers[0].Name);
            Assert.Equal("Kraków", customers[0].Address.City);
            Assert.Equal("30-001", customers[0].Address.PostCode);
            // The base DTO has no discount or price level fields, so these stay null on the domain
            // side.
            Assert.Null(customers[0].ZenrilioDefaultDiscountId);
            Assert.Null(customers[0].ZenrilioPersonalPriceLevelId);
            Assert.Equal(2, customers[1].SubiektId);
            Assert.Equal(20, customers[1].ZenrilioId);
            Assert.Equal("123", customers[1].NIP);
            Assert.Equal(5, customers[1].ZenrilioDefaultDiscountId);
            Assert.Equal(7, customers[1].ZenrilioPersonalPriceLevelId);
            // The _V3 item was given no address, and none is created for it.
            Assert.Null(customers[1].Address);
        }
    }
}
