using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zenrilio.WelnoTec.ExtensionMethods
{
    public partial class GTCOMErrorTranslator
    {
        // Kody HRESULT, które zwracają obiekty COM programu GT i system przy ich wywołaniu.
        private static readonly Dictionary<UInt32, string> Komunikaty = new Dictionary<UInt32, string>
        {
            { 0x80040154, "Obiekt COM programu GT nie jest zarejestrowany w systemie" },
            { 0x80070005, "Brak dostępu do obiektu COM programu GT" },
            { 0x800706BA, "Program GT nie odpowiada (serwer RPC jest niedostępny)" },
            { 0x80010001, "Program GT odrzucił wywołanie, ponieważ jest zajęty" },
            { 0x80020009, "Program GT zgłosił błąd" }
        };

        /// <summary>
        /// Tłumaczy kod błędu COM na zrozumiały komunikat. Nieznany kod zostawia komunikat wyjątku i dopisuje kod.
        /// </summary>
        public static string TranslateCOMException(UInt32 errorCode, string message)
        {
            string komunikat;
            if (Komunikaty.TryGetValue(errorCode, out komunikat))
            {
                return komunikat + ": " + message;
            }
            return String.Format(CultureInfo.InvariantCulture, "{0} (kod 0x{1:X8})", message, errorCode);
        }
    }
}
