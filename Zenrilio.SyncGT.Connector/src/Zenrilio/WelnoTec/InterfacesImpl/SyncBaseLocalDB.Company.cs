/*
 * Builds a CompanyDtoAPI describing the company for synchronisation from the local database.
 * GetCompany checks access, generates the machine key, takes the API key from the first row of
 * fnx__Zenrilio, then copies the first row of vwZenrilioFirmaSync onto the DTO and its nested
 * Address. Columns that are null or empty are skipped, so those DTO properties keep their
 * defaults. The result is null when the view has no row or when any exception is raised, which is
 * logged first.
 */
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
        public CompanyDtoAPI GetCompany()
        {
          // The access check runs before any object is built or any connection is opened.
          SecurityVerifier.VerifyAccess(_initializationPassed);
          CompanyDtoAPI getCompanyResult = new CompanyDtoAPI();
            // Address is created before the try block, so the address assignments further down
            // never meet a null Address.
            getCompanyResult.Address = new AddressDtoAPI();

            try
            {
              // This call sits inside the try block, so if key generation throws, the catch below
              // handles it and the method returns null.
              getCompanyResult.MachineKey = MachineCodeGenerator.Generate();

                // Only the first settings row is read. If the table has no rows, APIKey is simply
                // left unset and the method continues.
                dynamic settingsRow = Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx__Zenrilio.All().FirstOrDefault();

                if (settingsRow != null)
                {
                    // Zmienne tymczasowe używane w dalszych konstrukcjach
                    string columnValue;
              
                    // Pobierz APIKEY jeżeli jest
                    columnValue = settingsRow.mt_ApiKey;
                    if (!string.IsNullOrEmpty(columnValue))
                      getCompanyResult.APIKey = columnValue;
                }

              // A second connection is opened for the view. Again only the first row is used, so
              // if there are several rows, every row after the first is ignored.
              dynamic companyRow = Database.OpenConnection(_serviceArgs.GetConnectionString()).vwZenrilioFirmaSync.All().FirstOrDefault();

              if (companyRow != null)
              {
                // The dynamic column is read into a nullable int. A database null therefore leaves
                // SubiektId at its default instead of failing on conversion.
                int? subiektId = companyRow.SubiektId;
                if (subiektId.HasValue)
                  getCompanyResult.SubiektId = subiektId.Value;
                // Unlike the other columns, this one is assigned with no null or empty check.
                getCompanyResult.ZenrilioId = companyRow.MultiStoreId;

                // Zmienne tymczasowe używane w dalszych konstrukcjach
                string columnValue;

                //Regon
                columnValue = companyRow.pd_Regon;
                // The same pattern repeats for every text column. A null or empty string, for
                // example "", leaves the DTO property untouched instead of overwriting it with an
                // empty value.
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.REGON = columnValue;

                // Pobierz WWW
                columnValue = companyRow.pd_WWW;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.WWW = columnValue;

                // Pobierz e-mail
                columnValue = companyRow.pd_Email;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.Email = columnValue;

                // Pobierz nazwę
                columnValue = companyRow.adr_Nazwa;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.Name = columnValue;

                // Pobierz pełną nazwę
                columnValue = companyRow.adr_NazwaPelna;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.FullName = columnValue;

                // Pobierz telefon
                columnValue = companyRow.adr_Telefon;
                if (!string.IsNullOrEmpty(columnValue))
                  getCompanyResult.Phone = columnValue;

                // Pobierz FAX
                columnValue = companyRow.adr_Faks;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.Fax = columnValue;

                // Pobierz NIP
                columnValue = companyRow.adr_NIP;
                if (!string.IsNullOrEmpty(columnValue))
                  getCompanyResult.NIP = columnValue;

                // Pobierz symbol
                columnValue = companyRow.adr_Symbol;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.Symbol = columnValue;

                // Pobierz nazwę banku
                columnValue = companyRow.NazwaBanku;
                if (!string.IsNullOrEmpty(columnValue))
                  getCompanyResult.BankName = columnValue;

                // Pobierz nazwę rachunku
                columnValue = companyRow.NazwaRachunku;
                if (!string.IsNullOrEmpty(columnValue))
                  getCompanyResult.BankAccountName = columnValue;

                // Pobierz nr rachunku
                columnValue = companyRow.NumerRachunku;
                if (!string.IsNullOrEmpty(columnValue))
                  getCompanyResult.BankAccountNumber = columnValue;

                // Pobierz ulicę
                columnValue = companyRow.adr_Ulica;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.Address.Street = columnValue;

                // Pobierz nr domu
                columnValue = companyRow.adr_NrDomu;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.Address.StreetNumber = columnValue;

                // Pobierz nr lokalu
                columnValue = companyRow.adr_NrLokalu;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.Address.LocalNumber = columnValue;

                // Pobierz kod pocztowy
                columnValue = companyRow.adr_Kod;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.Address.PostCode = columnValue;

                // Pobierz miejscowość
                columnValue = companyRow.adr_Miejscowosc;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.Address.City = columnValue;

                // Pobierz pocztę
                columnValue = companyRow.adr_Poczta;
                if (!string.IsNullOrEmpty(columnValue))
                  getCompanyResult.Address.Post = columnValue;

                // Pobierz gminę
                columnValue = companyRow.adr_Gmina;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.Address.Community = columnValue;

                // Pobierz powiat
                columnValue = companyRow.adr_Powiat;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.Address.Township = columnValue;

                // Pobierz województwo
                columnValue = companyRow.NazwaWojewodztwa;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.Address.County = columnValue;

                // Pobierz państwo
                columnValue = companyRow.NazwaPanstwa;
                if (!string.IsNullOrEmpty(columnValue))
                    getCompanyResult.Address.Country = columnValue;

                // The count in this message is fixed at 1, because this method only ever returns
                // at most one company.
                Log.Info("      Liczba firm do dodania/aktualizacji: 1");
                return getCompanyResult;
              }

                // The caller gets null both when the view is empty and when an exception occurs,
                // so the return value alone cannot tell the two cases apart.
                return null;
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so callers never see it.
                ExceptionUtilities.LogException(Log, ex, true);
                return null;
            }
        }
    }
}
