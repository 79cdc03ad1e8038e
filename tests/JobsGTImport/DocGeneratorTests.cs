/*
 * Checks DocGenerator's static helpers on sales-order documents that MakeMeOrder builds from a
 * SferaAccess session and that are never saved. Sfera opens that session and Order supplies a
 * minimal 50.00 order for a chosen payment type. Each test keeps one session in a using block and
 * makes a fresh document per case, so nothing set on one document carries into the next. The
 * payment test passes a fake local database whose single answered call fixes the translated
 * payment method id the assertions expect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrorex.WelnoTec.Sfera;
using Xunit;
using ZenleZa;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.Tests.Part002;
using Zenrilio.WelnoTec.Documents;

namespace Zenrilio.Tests.JobsGTImport
{
    // The rules of DocGenerator that the import job rests on, on documents of the GT host stand-in (not saved).
    public class DocGeneratorTests
    {
        /// <summary>
        /// Starts from the connector tests' arguments and overrides only the user password; the
        /// caller owns the returned session and must dispose it.
        /// </summary>
        static SferaAccess Sfera()
        {
            var args = Part003.ConnectorAccessTests.Args();
            args.SubiektUserPass = "szef";
            return new SferaAccess(args);
        }

        /// <summary>
        /// TotalPrice 50 is the amount the payment test expects in exactly one payment field, and
        /// StartingDocumentPaymentMethodId 3 is the shop's method handed to the translation call.
        /// </summary>
        static OrderDtoAPI_V3 Order(PaymentTypeAPI payment) => new OrderDtoAPI_V3
        {
            ZenrilioId = 1, StoreOrderId = 1, CreateDate = DateTime.Today, TotalPrice = 50m, Items = new List<OrderItemDtoAPI>(),
            DocumentInfo = new OrderDocumentInfoDtoAPI { WarehouseId = 1, PaymentType = payment, StartingDocumentPaymentMethodId = 3 },
        };

        // The whole amount goes to the payment kind the order names; credit, card and other payments carry the ERP's
        // payment method translated from the shop's.
        [Fact]
        public void PaymentsRecordTheOrdersPaymentKindAndMethod()
        {
            // The fake answers only TranslateDocumentPaymentMethodZenrilioToSubiekt, returning its
            // first argument plus 4, and null for every other call; the order's method 3 therefore
            // becomes 7, the id expected below for credit and card.
            var localDb = new Fake<ISyncBaseLocalDB>((name, a) => name == "TranslateDocumentPaymentMethodZenrilioToSubiekt" ? (object)((int)a[0] + 4) : null).Object;
            using (var sfera = Sfera())
                foreach (PaymentTypeAPI type in Enum.GetValues(typeof(PaymentTypeAPI)))
                {
                    // A new document per payment type, so amounts set in an earlier iteration
                    // cannot satisfy this one's checks.
                    var document = DocGenerator.MakeMeOrder(sfera, Order(type), false);
                    DocGenerator.Payments(document, Order(type), localDb);
                    // The array order (cash, transfer, credit, card) matches the index that kind
                    // is computed as below.
                    var amounts = new[] { document.PlatnoscGotowkaKwota, document.PlatnoscPrzelewKwota, document.PlatnoscRatyKwota, document.PlatnoscKartaKwota };
                    // Cash maps to 0, Transfer to 1, Credit and CreditUsed to 2, and every other
                    // enum value falls into the card column 3.
                    int kind = type == PaymentTypeAPI.Cash ? 0 : type == PaymentTypeAPI.Transfer ? 1 : type == PaymentTypeAPI.Credit || type == PaymentTypeAPI.CreditUsed ? 2 : 3;
                    Assert.Equal(50m, amounts[kind]);
                    // Only one of the four amounts may be non-null, so the other payment kinds
                    // must stay empty.
                    Assert.Single(amounts, a => a != null);
                    // Boxed 7 for credit only; for the other kinds the credit method id must
                    // remain null.
                    Assert.Equal(kind == 2 ? (object)7 : null, document.PlatnoscRatyId);
                    Assert.Equal(kind == 3 ? (object)7 : null, document.PlatnoscKartaId);
                }
        }

        // The shop's order status reaches the document by meaning (the two lists are ordered differently), and the
        // order's document type decides whether the order reserves stock.
        [Fact]
        public void OrderStatusAndReservationFollowTheOrder()
        {
            // Pairs each shop status with the document status of the same meaning; only these four
            // statuses are checked.
            var statuses = new Dictionary<OrderStatusAPI, StatusZamowieniaTorrorexEnum>
            {
                [OrderStatusAPI.Pending] = StatusZamowieniaTorrorexEnum.gtaStatusZamowieniaTorrorexOczekujace,
                [OrderStatusAPI.Canceled] = StatusZamowieniaTorrorexEnum.gtaStatusZamowieniaTorrorexAnulowane,
                [OrderStatusAPI.Returned] = StatusZamowieniaTorrorexEnum.gtaStatusZamowieniaTorrorexZwrocone,
                [OrderStatusAPI.CompletedWithNote] = StatusZamowieniaTorrorexEnum.gtaStatusZamowieniaTorrorexZakonczoneZUwaga,
            };
            using (var sfera = Sfera())
            {
                foreach (var status in statuses)
                {
                    var order = Order(PaymentTypeAPI.Cash);
                    order.OrderStatus = status.Key;
                    var document = DocGenerator.MakeMeOrder(sfera, order, false);
                    DocGenerator.UpdateOrderStatus(order, document);
                    Assert.Equal(status.Value, document.TorrorexStatus);
                }
                // The third argument of MakeMeOrder alone decides the document status: true gives
                // the reserving order status, false the non-reserving one.
                Assert.Equal(DocGenerator.StatusZamowieniaZRezerwacja, DocGenerator.MakeMeOrder(sfera, Order(PaymentTypeAPI.Cash), true).StatusDokumentu);
                Assert.Equal(DocGenerator.StatusZamowieniaBezRezerwacji, DocGenerator.MakeMeOrder(sfera, Order(PaymentTypeAPI.Cash), false).StatusDokumentu);
            }
        }

        // A document is flagged when the order's invoice data differ from its customer's main address (the fixture's
        // customer 1), and then only.
        [Fact]
        public void FlagsMarkInvoiceDataThatDifferFromTheCustomer()
        {
            using (var sfera = Sfera())
            {
                var order = Order(PaymentTypeAPI.Cash);
                order.InvoiceData = new OrderInvoiceDataDtoAPI { CompanyName = "Jan Kowalski",
                    Address = new AddressDtoAPI { Street = "Polna 1", StreetNumber = "", LocalNumber = "", PostCode = "00-001", City = "Warszawa" } };
                var document = DocGenerator.MakeMeOrder(sfera, order, false);
                // Customer 1 is set by hand so Flags compares the invoice data with that
                // customer's main address, read through the shared connection string.
                document.KontrahentId = 1;
                Assert.False(DocGenerator.Flags(document, order, sfera, GTImportTests.ConnectionString));
                Assert.Null(document.FlagaNazwa);

                // Changing only the city is enough for Flags to see a difference, return true and
                // set the flag name.
                order.InvoiceData.Address.City = "Kraków";
                Assert.True(DocGenerator.Flags(document, order, sfera, GTImportTests.ConnectionString));
                Assert.NotNull(document.FlagaNazwa);
            }
        }
    }
}
