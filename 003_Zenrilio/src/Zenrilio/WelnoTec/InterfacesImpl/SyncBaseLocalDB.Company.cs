using Zenrilio.ConnectorAPI;
using Zenrilio.ConnectorAPI.DTO;
using log4net;
using Simple.Data;
using System;
using System.Linq;
using System.Security;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using Zenrilio.WelnoTec.MachineCode;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        /// <summary>
        /// Returns null when the sync view has no row or any step throws; callers must treat null
        /// as "nothing to send", not as an empty company.
        /// </summary>
        public CompanyDtoAPI GetCompany()
        {
          // Access is checked before any database work, so an uninitialized instance never opens a
          // connection.
          SecurityVerifier.VerifyAccess(_initializationPassed);
          CompanyDtoAPI getCompanyResult = new CompanyDtoAPI();
            // The address object is attached up front, so the DTO always has a non-null Address,
            // even when every address column is empty.
            AddressDtoAPI address = new AddressDtoAPI();
            getCompanyResult.Address = address;

            try
            {
              // Generated inside the try so a failure here is logged and turns into a null result
              // like any database error.
              getCompanyResult.MachineKey = MachineCodeGenerator.Generate();

                // A second connection is opened here; the API key comes from a different table
                // than the rest of the data, and a missing row there leaves APIKey unset without
                // aborting.
                dynamic company = Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx__Zenrilio.All().FirstOrDefault();

                if (company != null)
                {
                    // Zmienne tymczasowe używane w dalszych konstrukcjach
                    string tmpString;
              
                    // Pobierz APIKEY jeżeli jest
                    tmpString = company.mt_ApiKey;
                    if (!string.IsNullOrEmpty(tmpString))
                      getCompanyResult.APIKey = tmpString;
                }

              // Only the first row is read; if the view returns several companies, the rest are
              // ignored and still only one is reported.
              dynamic companyDtoApi = Database.OpenConnection(_serviceArgs.GetConnectionString()).vwZenrilioFirmaSync.All().FirstOrDefault();

              if (companyDtoApi != null)
              {
                // SubiektId may be NULL in the view; the result keeps its default unless a value
                // is present.
                int? subiektId = companyDtoApi.SubiektId;
                if (subiektId.HasValue)
                  getCompanyResult.SubiektId = subiektId.Value;
                // Assigned without a null check, unlike the other columns; a NULL MultiStoreId is
                // passed through the dynamic conversion as it is.
                getCompanyResult.ZenrilioId = companyDtoApi.MultiStoreId;

                // Zmienne tymczasowe używane w dalszych konstrukcjach
                string tmpString;

                //Regon
                tmpString = companyDtoApi.pd_Regon;
                // Each text column is copied only when non-empty, so an empty string in the
                // database leaves the DTO property at its default instead of overwriting it with
                // "".
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.REGON = tmpString;

                // Pobierz WWW
                tmpString = companyDtoApi.pd_WWW;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.WWW = tmpString;

                // Pobierz e-mail
                tmpString = companyDtoApi.pd_Email;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.Email = tmpString;

                // Pobierz nazwę
                tmpString = companyDtoApi.adr_Nazwa;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.Name = tmpString;

                // Pobierz pełną nazwę
                tmpString = companyDtoApi.adr_NazwaPelna;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.FullName = tmpString;

                // Pobierz telefon
                tmpString = companyDtoApi.adr_Telefon;
                if (!string.IsNullOrEmpty(tmpString))
                  getCompanyResult.Phone = tmpString;

                // Pobierz FAX
                tmpString = companyDtoApi.adr_Faks;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.Fax = tmpString;

                // Pobierz NIP
                tmpString = companyDtoApi.adr_NIP;
                if (!string.IsNullOrEmpty(tmpString))
                  getCompanyResult.NIP = tmpString;

                // Pobierz symbol
                tmpString = companyDtoApi.adr_Symbol;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.Symbol = tmpString;

                // Pobierz nazwę banku
                tmpString = companyDtoApi.NazwaBanku;
                if (!string.IsNullOrEmpty(tmpString))
                  getCompanyResult.BankName = tmpString;

                // Pobierz nazwę rachunku
                tmpString = companyDtoApi.NazwaRachunku;
                if (!string.IsNullOrEmpty(tmpString))
                  getCompanyResult.BankAccountName = tmpString;

                // Pobierz nr rachunku
                tmpString = companyDtoApi.NumerRachunku;
                if (!string.IsNullOrEmpty(tmpString))
                  getCompanyResult.BankAccountNumber = tmpString;

                // Pobierz ulicę
                tmpString = companyDtoApi.adr_Ulica;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.Address.Street = tmpString;

                // Pobierz nr domu
                tmpString = companyDtoApi.adr_NrDomu;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.Address.StreetNumber = tmpString;

                // Pobierz nr lokalu
                tmpString = companyDtoApi.adr_NrLokalu;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.Address.LocalNumber = tmpString;

                // Pobierz kod pocztowy
                tmpString = companyDtoApi.adr_Kod;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.Address.PostCode = tmpString;

                // Pobierz miejscowość
                tmpString = companyDtoApi.adr_Miejscowosc;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.Address.City = tmpString;

                // Pobierz pocztę
                tmpString = companyDtoApi.adr_Poczta;
                if (!string.IsNullOrEmpty(tmpString))
                  getCompanyResult.Address.Post = tmpString;

                // Pobierz gminę
                tmpString = companyDtoApi.adr_Gmina;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.Address.Community = tmpString;

                // Pobierz powiat
                tmpString = companyDtoApi.adr_Powiat;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.Address.Township = tmpString;

                // Pobierz województwo
                tmpString = companyDtoApi.NazwaWojewodztwa;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.Address.County = tmpString;

                // Pobierz państwo
                tmpString = companyDtoApi.NazwaPanstwa;
                if (!string.IsNullOrEmpty(tmpString))
                    getCompanyResult.Address.Country = tmpString;

                // The count is fixed at 1 because at most one company row is ever returned.
                Log.Info("      Liczba firm do dodania/aktualizacji: 1");
                return getCompanyResult;
              }

                // Reached when the sync view is empty: the machine key and API key already
                // gathered are discarded, because a company without view data is not reported.
                return null;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller sees the same null as for
                // "no company" and cannot tell the two apart.
                ExceptionUtilities.LogException(Log, ex, true);
                return null;
            }
        }
    }
}
