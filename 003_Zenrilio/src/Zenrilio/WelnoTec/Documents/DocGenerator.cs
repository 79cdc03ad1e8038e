using System;
using Torrorex.WelnoTec.Sfera;
using ZenleZa;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI.Interfaces;

namespace Zenrilio.WelnoTec.Documents
{
    /// <summary>
    /// Tworzenie dokumentów w programie GT z zamówień sklepu. Tylko deklaracje, bez których projekt się
    /// nie kompiluje; treść metod jeszcze nie jest napisana.
    /// </summary>
    public static class DocGenerator
    {
        public static SuDokument GetOrderForEdit(SferaAccess sferaAccess, int orderId) { throw new NotImplementedException(); }

        public static SuDokument MakeMeOrder(SferaAccess sferaAccess, OrderDtoAPI order, bool realization) { throw new NotImplementedException(); }

        public static void Client(SuDokument document, OrderDtoAPI order, SferaAccess sferaAccess, string customerSymbolPrefix,
            ClientTypeForNotRegisteredUserAPI clientType, string connectionString) { throw new NotImplementedException(); }

        public static void Items(SuDokument document, OrderDtoAPI order) { throw new NotImplementedException(); }

        public static void AdditionalData(SuDokument document, OrderDtoAPI order) { throw new NotImplementedException(); }

        public static void Remarks(SuDokument document, OrderDtoAPI order) { throw new NotImplementedException(); }

        public static void Payments(SuDokument document, OrderDtoAPI order, ISyncBaseLocalDB localDB) { throw new NotImplementedException(); }

        public static void UpdateOrderStatus(OrderDtoAPI order, SuDokument document) { throw new NotImplementedException(); }

        public static void Save(SuDokument document) { throw new NotImplementedException(); }

        public static bool Flags(SuDokument document, OrderDtoAPI order, SferaAccess sferaAccess, string connectionString) { throw new NotImplementedException(); }
    }
}
