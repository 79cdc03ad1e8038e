using System;
using System.Linq;
using log4net;
using Torrorex.WelnoTec.Sfera;
using ZenleZa;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncGT.Connector.Clients;

namespace Zenrilio.WelnoTec.Documents
{
    /// <summary>
    /// Tworzenie dokumentów w programie GT z zamówień sklepu: zamówienie od klienta (ZK) z kontrahentem,
    /// pozycjami, kosztem dostawy, uwagami, płatnością i statusem zamówienia sklepu; numer nadaje program GT
    /// przy zapisie. Pozycje dokumentu program udostępnia tylko przez IDispatch, stąd dynamic.
    /// </summary>
    public static class DocGenerator
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DocGenerator));

        // Status zamówienia: bez rezerwacji towaru albo z rezerwacją (do realizacji).
        public const int StatusZamowieniaBezRezerwacji = 0;
        public const int StatusZamowieniaZRezerwacja = 1;

        // Długość pola uwag dokumentu w programie GT; pełna treść trafia do uwag rozszerzonych.
        private const int UwagiMaxLength = 500;
        private const int PodtytulMaxLength = 50;

        public static SuDokument GetOrderForEdit(SferaAccess sferaAccess, int orderId)
        {
            return (SuDokument)sferaAccess.GetSfera().SuDokumentyManager.Wczytaj(orderId);
        }

        /// <summary>
        /// Nowe ZK w magazynie zamówienia; realization = zamówienie z rezerwacją towaru.
        /// </summary>
        public static SuDokument MakeMeOrder(SferaAccess sferaAccess, OrderDtoAPI order, bool realization)
        {
            var sfera = sferaAccess.GetSfera();
            sfera.MagazynId = order.DocumentInfo.WarehouseId;
            SuDokument document = sfera.SuDokumentyManager.DodajZK();

            document.DataWystawienia = order.CreateDate;
            document.StatusDokumentu = realization ? StatusZamowieniaZRezerwacja : StatusZamowieniaBezRezerwacji;
            // Kategoria i poziom cen bez odpowiednika w GT (wynik tłumaczenia <= 0) zostają domyślne.
            if (order.DocumentInfo.StartingDocumentCategoryId > 0)
                document.KategoriaId = order.DocumentInfo.StartingDocumentCategoryId;
            if (order.DocumentInfo.PriceLevelId > 0)
                document.PoziomCenyId = order.DocumentInfo.PriceLevelId;
            if (!String.IsNullOrEmpty(order.DocumentInfo.StartingNumberExtension))
                document.NumerRozszerzenie = order.DocumentInfo.StartingNumberExtension;
            if (!String.IsNullOrEmpty(order.DocumentInfo.Currency))
                document.WalutaSymbol = order.DocumentInfo.Currency;

            document.TorrorexId = order.ZenrilioId.Value;
            document.TorrorexSymbol = order.StoreOrderId.ToString();
            document.TorrorexData = order.CreateDate;
            return document;
        }

        public static void Client(SuDokument document, OrderDtoAPI order, SferaAccess sferaAccess, string customerSymbolPrefix,
            ClientTypeForNotRegisteredUserAPI clientType, string connectionString)
        {
            var khGenerator = new KhGenerator(connectionString);
            document.KontrahentId = khGenerator.ProcessCustomerFromCloud(order, sferaAccess, customerSymbolPrefix, clientType);
        }

        /// <summary>
        /// Pozycje po cenach brutto sklepu. Towar bez odpowiednika w GT (ProductId -1) wchodzi jako usługa
        /// jednorazowa z nazwą ze sklepu.
        /// </summary>
        public static void Items(SuDokument document, OrderDtoAPI order)
        {
            document.LiczonyOdCenNetto = false;
            foreach (var item in order.Items)
            {
                dynamic position;
                if (item.ProductId > 0)
                {
                    position = document.Pozycje.Dodaj(item.ProductId);
                }
                else
                {
                    position = document.Pozycje.DodajUslugeJednorazowa();
                    position.UslJednNazwa = item.Name;
                }

                position.IloscJm = item.Amount;
                position.VatProcent = item.Vat;
                // Cena przed rabatem tylko gdy sklep podał wyższą; program liczy z niej rabat.
                var itemV3 = item as OrderItemDtoAPI_V3;
                if (itemV3 != null && itemV3.GrossPriceBeforeDiscount > item.GrossPrice)
                    position.CenaBruttoPrzedRabatem = itemV3.GrossPriceBeforeDiscount;
                position.CenaBruttoPoRabacie = item.GrossPrice;
            }
        }

        /// <summary>
        /// Sposób dostawy jako podtytuł i jego koszt jako usługa jednorazowa (stawka VAT najwyższa z towarów).
        /// </summary>
        public static void AdditionalData(SuDokument document, OrderDtoAPI order)
        {
            string deliveryWay = order.DocumentInfo.DeliveryWayName;
            if (!String.IsNullOrEmpty(deliveryWay))
                document.Podtytul = deliveryWay.Length > PodtytulMaxLength ? deliveryWay.Substring(0, PodtytulMaxLength) : deliveryWay;

            if (order.ShippingDate.HasValue)
                document.DataMagazynowa = order.ShippingDate.Value;

            if (order.DeliveryPrice > 0)
            {
                dynamic delivery = document.Pozycje.DodajUslugeJednorazowa();
                delivery.UslJednNazwa = String.IsNullOrEmpty(deliveryWay) ? "Dostawa" : "Dostawa: " + deliveryWay;
                delivery.IloscJm = 1m;
                delivery.VatProcent = order.Items.Select(i => i.Vat).DefaultIfEmpty(0m).Max();
                delivery.CenaBruttoPoRabacie = order.DeliveryPrice;
            }
        }

        public static void Remarks(SuDokument document, OrderDtoAPI order)
        {
            string note = order.DocumentInfo.Note;
            if (String.IsNullOrEmpty(note))
                return; //--|

            document.Uwagi = note.Length > UwagiMaxLength ? note.Substring(0, UwagiMaxLength) : note;
            document.UwagiExt = note;
        }

        /// <summary>
        /// Cała kwota zamówienia w jednej formie płatności. Karta, kredyt (raty) i inne płatności niosą formę
        /// płatności GT przetłumaczoną z formy sklepu; inne są płatnością kartą, jak je sprawdza
        /// VerifyPaymentTypeIsPossible.
        /// </summary>
        public static void Payments(SuDokument document, OrderDtoAPI order, ISyncBaseLocalDB localDB)
        {
            decimal amount = order.TotalPrice;
            int paymentMethodId = order.DocumentInfo.StartingDocumentPaymentMethodId.HasValue
                ? localDB.TranslateDocumentPaymentMethodZenrilioToSubiekt(order.DocumentInfo.StartingDocumentPaymentMethodId.Value)
                : -1;

            document.Przelicz();
            switch (order.DocumentInfo.PaymentType)
            {
                case PaymentTypeAPI.Cash:
                    document.PlatnoscGotowkaKwota = amount;
                    break;
                case PaymentTypeAPI.Transfer:
                    document.PlatnoscPrzelewKwota = amount;
                    break;
                case PaymentTypeAPI.Credit:
                case PaymentTypeAPI.CreditUsed:
                    if (paymentMethodId > 0)
                        document.PlatnoscRatyId = paymentMethodId;
                    document.PlatnoscRatyKwota = amount;
                    break;
                case PaymentTypeAPI.Card:
                case PaymentTypeAPI.CardUsed:
                case PaymentTypeAPI.Other:
                    if (paymentMethodId > 0)
                        document.PlatnoscKartaId = paymentMethodId;
                    document.PlatnoscKartaKwota = amount;
                    break;
            }
        }

        /// <summary>
        /// Status zamówienia w sklepie (zamówienia w wersji 3) zapisany w dokumencie.
        /// </summary>
        public static void UpdateOrderStatus(OrderDtoAPI order, SuDokument document)
        {
            var orderV3 = order as OrderDtoAPI_V3;
            if (orderV3 == null)
                return; //--|

            document.TorrorexStatus = ToTorrorexStatus(orderV3.OrderStatus);
        }

        private static StatusZamowieniaTorrorexEnum ToTorrorexStatus(OrderStatusAPI status)
        {
            switch (status)
            {
                case OrderStatusAPI.Pending: return StatusZamowieniaTorrorexEnum.gtaStatusZamowieniaTorrorexOczekujace;
                case OrderStatusAPI.Confirmed: return StatusZamowieniaTorrorexEnum.gtaStatusZamowieniaTorrorexPotwierdzone;
                case OrderStatusAPI.InProgress: return StatusZamowieniaTorrorexEnum.gtaStatusZamowieniaTorrorexWRealizacji;
                case OrderStatusAPI.Shipped: return StatusZamowieniaTorrorexEnum.gtaStatusZamowieniaTorrorexWyslane;
                case OrderStatusAPI.ReadyForPickup: return StatusZamowieniaTorrorexEnum.gtaStatusZamowieniaTorrorexGotoweDoOdbioru;
                case OrderStatusAPI.Completed: return StatusZamowieniaTorrorexEnum.gtaStatusZamowieniaTorrorexZakonczone;
                case OrderStatusAPI.CompletedWithNote: return StatusZamowieniaTorrorexEnum.gtaStatusZamowieniaTorrorexZakonczoneZUwaga;
                case OrderStatusAPI.Canceled: return StatusZamowieniaTorrorexEnum.gtaStatusZamowieniaTorrorexAnulowane;
                case OrderStatusAPI.Returned: return StatusZamowieniaTorrorexEnum.gtaStatusZamowieniaTorrorexZwrocone;
                default: return StatusZamowieniaTorrorexEnum.gtaStatusZamowieniaTorrorexBrak;
            }
        }

        /// <summary>
        /// Zapis dokumentu; program GT nadaje numer przy pierwszym zapisie.
        /// </summary>
        public static void Save(SuDokument document)
        {
            document.Zapisz();
            Log.Info("    Dokument zapisany (id: " + document.Identyfikator + ")");
        }

        /// <summary>
        /// Flaga na zapisanym dokumencie, gdy dane do faktury z zamówienia nie zgadzają się z adresem kontrahenta
        /// dokumentu. Zwraca true, gdy flaga została ustawiona (dokument trzeba zapisać ponownie).
        /// </summary>
        public static bool Flags(SuDokument document, OrderDtoAPI order, SferaAccess sferaAccess, string connectionString)
        {
            if (order.InvoiceData == null || !(document.KontrahentId is int))
                return false; //--|

            if (KhGenerator.IsKhTheSameAsInvoiceData((int)document.KontrahentId, order.InvoiceData, connectionString))
                return false; //--|

            Log.Info("    Dane do faktury różnią się od danych kontrahenta");
            document.FlagaNazwa = "Sprawdź dane do faktury";
            document.FlagaKomentarz = "Dane do faktury z zamówienia " + order.StoreOrderId + " różnią się od danych kontrahenta";
            return true;
        }
    }
}
