using System;
using log4net;
using ZenleZa;
using Zenrilio.ConnectorAPI.DTO;

namespace Torrorex.WelnoTec.Sfera
{
    /// <summary>
    /// Dostęp do obiektów COM programu GT: logowanie do programu argumentami uruchomienia (serwer, baza,
    /// użytkownik bazy, hasło szefa) i jedna sesja na czas życia obiektu. Błąd logowania wychodzi z konstruktora.
    /// </summary>
    public class SferaAccess : IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SferaAccess));

        private const string ProgId = "InsERT.GT";
        private const string DefaultOperator = "Szef";

        private Aplikacja _sfera;
        private KontrahenciManager _customers;

        public SferaAccess(ServiceArgsDtoAPI serviceArgs)
        {
            Log.Info("Logowanie do Sfery GT");
            var gt = (_GT)Microsoft.VisualBasic.Interaction.CreateObject(ProgId);
            gt.Produkt = ProduktEnum.gtaProduktSubiekt;
            gt.Serwer = serviceArgs.DataSource;
            gt.Baza = serviceArgs.InitialCatalog;
            if (serviceArgs.IntegratedSecurity)
            {
                gt.Autentykacja = AutentykacjaEnum.gtaAutentykacjaWindows;
            }
            else
            {
                gt.Autentykacja = AutentykacjaEnum.gtaAutentykacjaMieszana;
                gt.Uzytkownik = serviceArgs.DatabaseUserUserName;
                gt.UzytkownikHaslo = serviceArgs.DatabaseUserPassword;
            }
            gt.Operator = String.IsNullOrEmpty(serviceArgs.SubiektUserName) ? DefaultOperator : serviceArgs.SubiektUserName;
            gt.OperatorHaslo = serviceArgs.SubiektUserPass;

            _sfera = gt.Uruchom();
            _customers = _sfera.KontrahenciManager;
        }

        public Aplikacja GetSfera()
        {
            return _sfera;
        }

        public KontrahenciManager GetCustomers()
        {
            return _customers;
        }

        /// <summary>
        /// Pobiera menedżera kontrahentów od nowa, by widział kontrahentów dodanych w tej sesji.
        /// </summary>
        public void ReloadCustomers()
        {
            _customers = _sfera.KontrahenciManager;
        }

        public void Dispose()
        {
            if (_sfera != null)
            {
                _sfera.Zakoncz();
                _sfera = null;
                _customers = null;
            }
        }
    }
}
