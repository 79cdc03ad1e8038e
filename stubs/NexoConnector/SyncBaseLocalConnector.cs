// Stand-in for the Nexo connector's writer into the ERP (ISyncBaseLocalConnector_V2): shop orders become ERP documents
// (with their customers) and newsletter changes become newsletter records, all in NexoData.json.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI.Interfaces;
using static NexoConnector.NexoData;

namespace NexoConnector
{
    /// <summary>
    /// Keeps shop orders and newsletter changes in the shared NexoData store, and Initialize must
    /// run first because it opens that store and keeps the local database and the customer symbol
    /// prefix. ProcessOrders handles each order that has a shop id, checks its payment type through
    /// the local database and records every exception as an error mark for that order. SaveDocument
    /// either updates the status of the order's existing document or translates the warehouse,
    /// items, price level, category and payment method before it writes a new record. Customer
    /// finds or adds the buyer inside that same write. Newsletter updates one row per e-mail,
    /// matched without regard to case, or adds the row when none matches.
    /// </summary>
    public class SyncBaseLocalConnector : ISyncBaseLocalConnector_V2
    {
        NexoData _data;
        ISyncBaseLocalDB _localDB;
        string _normalKhSymbolPrefix;

        public void Initialize(ServiceArgsDtoAPI serviceArgs, ISyncBaseLocalDB localDB, string normalKhSymbolPrefix, string oneTimeKhSymbolPrefix)
        {
            _data = NexoData.Open(serviceArgs);
            _localDB = localDB;
            _normalKhSymbolPrefix = normalKhSymbolPrefix ?? "";
        }

        /// <summary>
        /// Each order with a shop id gets its ERP document (or, when it has one, a status update); the outcome, with the
        /// document or the error, goes to the local database's document records for the shop.
        /// </summary>
        public void ProcessOrders(IList<OrderDtoAPI> orders, ServiceArgsDtoAPI serviceArgs)
        {
            foreach (var order in orders.Where(o => o.ZenrilioId != null))
            {
                var type = order.DocumentInfo.StartingDocumentType;
                try
                {
                    if (!_localDB.VerifyPaymentTypeIsPossible(type, order.DocumentInfo.PaymentType, out var error))
                        _localDB.MarkDocuments(order.ZenrilioId.Value, 0, DocStatusAPI.Error, type, error);
                    else if (type != StartingDocumentTypeAPI.NotDefined)
                        _localDB.MarkDocuments(order.ZenrilioId.Value, SaveDocument(order), DocStatusAPI.Excecuted, type, "");
                }
                catch (Exception ex)
                {
                    _localDB.MarkDocuments(order.ZenrilioId.Value, 0, DocStatusAPI.Error, type, "Błąd: " + ex.Message);
                }
            }
        }

        /// <summary>The ERP document's id; a new one is numbered "ZK n/year" (plus the order's number extension).</summary>
        int SaveDocument(OrderDtoAPI order)
        {
            var info = order.DocumentInfo;
            var status = (order as OrderDtoAPI_V3)?.OrderStatus.ToString();
            if (_localDB.DocForOrderExists(order.ZenrilioId.Value))
                return _data.Write(d =>
                {
                    var existing = Table(d, "ErpDocuments").OfType<JObject>().First(x => Int(x["OrderId"]) == order.ZenrilioId);
                    existing["OrderStatus"] = status;
                    return (int)existing["Id"];
                });

            if (info.StartingDocumentType != StartingDocumentTypeAPI.SalesOrder && info.StartingDocumentType != StartingDocumentTypeAPI.SalesOrderRealization)
                throw new Exception("Document type not implemented.");
            var warehouseId = _localDB.TranslateWarehouseZenrilioToSubiekt(info.WarehouseId);
            if (warehouseId <= 0)
                throw new Exception("Błąd magazynu");
            var items = _localDB.TranslateItemsZenrilioToSubiekt(order.Items ?? new List<OrderItemDtoAPI>());
            var missing = items.FirstOrDefault(i => i.ProductId <= 0);
            if (missing != null)
                throw new Exception("Brak towaru " + (missing.Symbol ?? missing.Name));
            var priceLevelId = _localDB.TranslatePriceLevelZenrilioToSubiekt(info.PriceLevelId);
            var categoryId = _localDB.TranslateDocCategoryZenrilioToSubiekt(info.StartingDocumentCategoryId);
            var paymentMethodId = info.StartingDocumentPaymentMethodId == null ? 0 : _localDB.TranslateDocumentPaymentMethodZenrilioToSubiekt(info.StartingDocumentPaymentMethodId.Value);

            return _data.Write(d =>
            {
                var documents = Table(d, "ErpDocuments");
                var id = NextId(documents, "Id");
                var year = DateTime.Now.Year;
                var number = documents.OfType<JObject>().Count(x => Int(x["Year"]) == year) + 1;
                documents.Add(new JObject
                {
                    ["Id"] = id,
                    ["Kind"] = info.StartingDocumentType.ToString(),
                    ["Year"] = year,
                    ["Number"] = "ZK " + number + "/" + year + info.StartingNumberExtension,
                    ["Date"] = DateTime.Now,
                    ["OrderId"] = order.ZenrilioId,
                    ["OrderStatus"] = status,
                    ["CustomerId"] = Customer(d, order),
                    ["WarehouseId"] = warehouseId,
                    ["PriceLevelId"] = priceLevelId,
                    ["CategoryId"] = categoryId,
                    ["PaymentType"] = info.PaymentType.ToString(),
                    ["PaymentMethodId"] = paymentMethodId,
                    ["Currency"] = info.Currency,
                    ["DeliveryWayName"] = info.DeliveryWayName,
                    ["DeliveryPrice"] = order.DeliveryPrice,
                    ["TotalPrice"] = order.TotalPrice,
                    ["Note"] = info.Note,
                    ["Items"] = new JArray(items.Select(i => JObject.FromObject(i)))
                });
                return id;
            });
        }

        /// <summary>
        /// The buyer's ERP customer: a registered user's by shop id; with "InsertExisting" for other buyers, one with the
        /// same NIP or e-mail; else a new customer (symbol: prefix + id), which the export then sends to the shop.
        /// </summary>
        int Customer(JObject d, OrderDtoAPI order)
        {
            var customers = Table(d, "Customers");
            var registered = order as OrderDtoAPI_V3;
            var invoice = order.InvoiceData;
            var shipping = order.ShippingData;
            var nip = invoice?.Nip;
            var email = shipping?.Email;
            var customer = registered?.IsUserRegistered == true
                ? FindByZenrilioId(d, "Customers", registered.CustomerId)
                : (Int(d["SyncSettings"]?["ClientTypeForNotRegisteredUser"]) ?? 0) == (int)ClientTypeForNotRegisteredUserAPI.InsertExisting
                    ? customers.OfType<JObject>().FirstOrDefault(c => !Flag(c["Deleted"]) &&
                        (!string.IsNullOrEmpty(nip) && (string)c["NIP"] == nip || !string.IsNullOrEmpty(email) && string.Equals((string)c["Email"], email, StringComparison.OrdinalIgnoreCase)))
                    : null;
            if (customer != null)
                return (int)customer["SubiektId"];

            var id = NextId(customers);
            var isCompany = invoice?.InvoiceUserType == InvoiceUserTypeEnum.Company && !string.IsNullOrEmpty(invoice.CompanyName);
            var name = isCompany ? invoice.CompanyName : ((invoice?.Name ?? shipping?.Name) + " " + (invoice?.LastName ?? shipping?.LastName)).Trim();
            customers.Add(new JObject
            {
                ["SubiektId"] = id,
                ["CustomerType"] = (isCompany ? CustomerTypeAPI.Company : CustomerTypeAPI.Natural).ToString(),
                ["Symbol"] = _normalKhSymbolPrefix + id,
                ["Name"] = name,
                ["FullName"] = name,
                ["NIP"] = nip,
                ["Email"] = email,
                ["PhoneNumber"] = invoice?.PhoneNumber ?? shipping?.PhoneNumber,
                ["Address"] = JObject.FromObject(invoice?.Address ?? shipping?.Address ?? new AddressDtoAPI()),
                ["Modified"] = DateTime.Now
            });
            return id;
        }

        public void ProcessSubscribedNewsletterEmails(IList<TrackingNewsletterDtoAPI> subscribedEmails) => Newsletter(subscribedEmails, true);
        public void ProcessUnsubscribedNewsletterEmails(IList<TrackingNewsletterDtoAPI> unsubscribedEmails) => Newsletter(unsubscribedEmails, false);

        /// <summary>The shop's change is the ERP's state; its id waits ("ShopChangeId") until the shop is told it was taken in.</summary>
        void Newsletter(IList<TrackingNewsletterDtoAPI> emails, bool subscribed) => _data.Write(d =>
        {
            var rows = Table(d, "Newsletter");
            foreach (var e in emails)
            {
                var r = rows.OfType<JObject>().FirstOrDefault(x => string.Equals((string)x["Email"], e.Email, StringComparison.OrdinalIgnoreCase));
                if (r == null) rows.Add(r = new JObject { ["Email"] = e.Email });
                r["Subscribed"] = subscribed;
                r["ShopChangeId"] = e.ZenrilioId;
                r["Synced"] = DateTime.Now;
            }
        });
    }
}
