/*
 * Builds a core DocumentDto from an API document. Plain fields are copied, and each API enum is
 * mapped to its core counterpart through AutoMapper's static Mapper. Fields that only the V2 and
 * V3 API subtypes carry are added afterwards. The warehouse list is then normalised so the result
 * never carries a null list.
 */
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using AutoMapper;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.Core.SyncDomain.Enums;
using System.Collections.Generic;

namespace Zenrilio.SyncCore.Common.Converters
{
    public class DocumentDtoConverter : ITypeConverter<DocumentDtoAPI, DocumentDto>
    {
        public DocumentDto Convert(DocumentDtoAPI apiObj, DocumentDto destination, ResolutionContext context)
        {
            var coreObj = new DocumentDto
            {
                Description = apiObj.Description,
                ZenrilioId = apiObj.ZenrilioId,
                StartingDocId = apiObj.StartingDocId,
                StartingDocKind = Mapper.Map<StartingDocumentTypeAPI, StartingDocumentType>(apiObj.StartingDocKind),
                StartingDocNumber = apiObj.StartingDocNumber,
                StartingDocPaymentRealisationDocumentNumber = apiObj.StartingDocPaymentRealisationDocumentNumber,
                StartingDocPaymentStatus = Mapper.Map<DocumentPaymentStatusAPI, DocumentPaymentStatus>(apiObj.StartingDocPaymentStatus),
                StartingDocStatus = Mapper.Map<DocStatusAPI, DocStatus>(apiObj.StartingDocStatus),
                SubiektId = apiObj.SubiektId,
                PaymentDate = apiObj.PaymentDate,
            };

            if (apiObj is DocumentDtoAPI_V2 apiObjV2)
            {
                coreObj.WarehousesIds = apiObjV2.WarehousesIds;
            }
            // Runs for every input. A V1 object and a V2 object that carries a null list both end
            // up with an empty list, so callers can iterate it without a null check.
            if (coreObj.WarehousesIds == null)
            {
                coreObj.WarehousesIds = new List<int>();
            }

            if (apiObj is DocumentDtoAPI_V3 apiObjV3)
            {
                // The API status is mapped to the core state as nullable types on both sides. For
                // input that is not V3, OrderState keeps its default.
                coreObj.OrderState = Mapper.Map<OrderStatusAPI?, OrderState?>(apiObjV3.OrderStatus);
            }

            return coreObj;
        }
    }
}
