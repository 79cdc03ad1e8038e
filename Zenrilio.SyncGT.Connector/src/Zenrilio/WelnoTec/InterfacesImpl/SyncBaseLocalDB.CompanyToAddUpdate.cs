/*
 * Builds a company record for the sync service from the local database, but only after an access
 * check passes. A machine key and an optional API key from the first settings row are put in
 * first. Then the first row of the company sync view fills the record, but only when it was never
 * synced or has changed since its last sync. Each text column is copied only when it is non-empty.
 * When there is no row or nothing changed, the method returns null. It also returns null when any
 * step inside the try block throws, after the error is logged.
 */
using Simple.Data;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using log4net;
using System;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    /// <summary>
    /// Klasa implementujaca metody uzywane przez Zenrilio do pobierania danych firm/kontrachentow z relacyjnej bazy danych,
    /// w zakresie operacji typu Select
    /// </summary>
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        /// <summary>
        /// Returns company data only when the single record from vwZenrilioFirmaSync has never been
        /// synced or changed since its last sync; returns null when there is no record, nothing
        /// changed, or any step throws.
        /// </summary>
        public CompanyDtoAPI GetCompanyToAddUpdate()
        {
            // This runs before the try block, so anything it throws is not caught by the handler
            // below and reaches the caller.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            CompanyDtoAPI result = new CompanyDtoAPI();
            // Address is created up front so the address assignments below can write into it
            // directly; if no address column is filled, it stays an empty object.
            result.Address = new AddressDtoAPI();

            try
            {
                // The machine key is generated inside the try block, so a failure here is logged
                // and the method returns null.
                result.MachineKey = MachineCode.MachineCodeGenerator.Generate();

                // Each query opens a connection from the same connection string, and only the
                // first settings row is read; with no row or an empty key, APIKey keeps its
                // default.
                dynamic fnxSettings = Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx__Zenrilio.All().FirstOrDefault();
                if (fnxSettings != null)
                {
                    string apiKey = fnxSettings.mt_ApiKey;
                    if (!String.IsNullOrEmpty(apiKey))
                        result.APIKey = apiKey;
                }

                // Only the first row of the view is used, which is why the log line below always
                // reports one company.
                dynamic fnxFirma = Database.OpenConnection(_serviceArgs.GetConnectionString()).vwZenrilioFirmaSync.All().FirstOrDefault();
                if (fnxFirma != null)
                {
                    DateTime? lastSynchDate = fnxFirma.mt_LastSynchDate;
                    DateTime? lastChangeDate = fnxFirma.mt_LastChangeDate;

                    // For example, no last sync date means the row is included. Sync at 10:00 with
                    // a change at 10:05 gives 10:00 <= 10:05, so it is included, and equal times
                    // count as changed. Sync at 10:05 with a change at 10:00 is skipped. A sync
                    // date with a null change date also compares false, so the row is skipped.
                    if (!lastSynchDate.HasValue || lastSynchDate <= lastChangeDate)
                    {
                        int? subiektId = fnxFirma.SubiektId;
                        if (subiektId.HasValue)
                            result.SubiektId = subiektId.Value;

                        int? multiStoreId = fnxFirma.MultiStoreId;
                        // ZenrilioId takes the nullable value as is, unlike SubiektId, which keeps
                        // its default when the column is null.
                        result.ZenrilioId = multiStoreId;

                        // Empty or null columns leave the property at its default rather than an
                        // empty string; a column whose runtime type is not a string makes the
                        // dynamic call throw, and the handler below catches it.
                        if (!String.IsNullOrEmpty(fnxFirma.pd_Regon))
                            result.REGON = fnxFirma.pd_Regon;

                        if (!String.IsNullOrEmpty(fnxFirma.pd_WWW))
                            result.WWW = fnxFirma.pd_WWW;

                        if (!String.IsNullOrEmpty(fnxFirma.pd_Email))
                            result.Email = fnxFirma.pd_Email;

                        if (!String.IsNullOrEmpty(fnxFirma.adr_Nazwa))
                            result.Name = fnxFirma.adr_Nazwa;

                        if (!String.IsNullOrEmpty(fnxFirma.adr_NazwaPelna))
                            result.FullName = fnxFirma.adr_NazwaPelna;

                        if (!String.IsNullOrEmpty(fnxFirma.adr_Telefon))
                            result.Phone = fnxFirma.adr_Telefon;

                        if (!String.IsNullOrEmpty(fnxFirma.adr_Faks))
                            result.Fax = fnxFirma.adr_Faks;

                        if (!String.IsNullOrEmpty(fnxFirma.adr_NIP))
                            result.NIP = fnxFirma.adr_NIP;

                        if (!String.IsNullOrEmpty(fnxFirma.adr_Symbol))
                            result.Symbol = fnxFirma.adr_Symbol;

                        if (!String.IsNullOrEmpty(fnxFirma.NazwaBanku))
                            result.BankName = fnxFirma.NazwaBanku;

                        if (!String.IsNullOrEmpty(fnxFirma.NazwaRachunku))
                            result.BankAccountName = fnxFirma.NazwaRachunku;

                        if (!String.IsNullOrEmpty(fnxFirma.NumerRachunku))
                            result.BankAccountNumber = fnxFirma.NumerRachunku;

                        // From here on the columns fill the nested Address object created at the
                        // start.
                        if (!String.IsNullOrEmpty(fnxFirma.adr_Ulica))
                            result.Address.Street = fnxFirma.adr_Ulica;

                        if (!String.IsNullOrEmpty(fnxFirma.adr_NrDomu))
                            result.Address.StreetNumber = fnxFirma.adr_NrDomu;

                        if (!String.IsNullOrEmpty(fnxFirma.adr_NrLokalu))
                            result.Address.LocalNumber = fnxFirma.adr_NrLokalu;

                        if (!String.IsNullOrEmpty(fnxFirma.adr_Kod))
                            result.Address.PostCode = fnxFirma.adr_Kod;

                        if (!String.IsNullOrEmpty(fnxFirma.adr_Miejscowosc))
                            result.Address.City = fnxFirma.adr_Miejscowosc;

                        if (!String.IsNullOrEmpty(fnxFirma.adr_Poczta))
                            result.Address.Post = fnxFirma.adr_Poczta;

                        if (!String.IsNullOrEmpty(fnxFirma.adr_Gmina))
                            result.Address.Community = fnxFirma.adr_Gmina;

                        if (!String.IsNullOrEmpty(fnxFirma.adr_Powiat))
                            result.Address.Township = fnxFirma.adr_Powiat;

                        if (!String.IsNullOrEmpty(fnxFirma.NazwaWojewodztwa))
                            result.Address.County = fnxFirma.NazwaWojewodztwa;

                        if (!String.IsNullOrEmpty(fnxFirma.NazwaPanstwa))
                            result.Address.Country = fnxFirma.NazwaPanstwa;

                        Log.Info("      Liczba firm do dodania/aktualizacji: 1");
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Database and mapping errors end up here, and the method then falls through to
                // the same null it returns when nothing needs syncing.
                ExceptionUtilities.LogException(Log, ex, true);
            }

            // Reached when the view has no row, when the row is already synced, or after a logged
            // exception.
            return null;
        }
    }
}
