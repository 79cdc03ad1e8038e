/*
 * Reads the first row of the vwZenrilioParametrSync view through Simple.Data and builds one
 * PriceLevelDtoAPI for each of its ten numbered price slots whose name column is filled and whose
 * currency column equals "PLN". Access is checked first against the _initializationPassed state
 * shared across this partial class, and the connection string comes from _serviceArgs. Results
 * keep slot order 1 to 10. A nonzero count is logged, and any exception inside the query or
 * mapping is logged and turned into a null return instead of a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using ZenleZa;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Simple.Data;
using System.Data.SqlClient;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {

        /// <summary>
        /// Callers get three distinct outcomes: a filled list, an empty list when the view has no
        /// row or no slot qualifies, or null when reading failed, so null must be handled
        /// separately from empty.
        /// </summary>
        public IList<PriceLevelDtoAPI> GetPriceLevelsToAddUpdate(DateTime syncTime)
        {
            // This check sits outside the try, so anything it throws reaches the caller directly
            // instead of becoming a null return.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Created before the try so the empty case returns a real list rather than null.
            List<PriceLevelDtoAPI> listOfResults = new List<PriceLevelDtoAPI>();

            // The try covers opening the connection, reading the first row and every dynamic
            // column read and string cast below, so a failure in any of them ends in the catch;
            // rows after the first are ignored.
            try
            {
                // obsługujemy ceny: 1 do 10 (domyślna i 9 dodatkowych)
                var parameters = Database.OpenConnection(_serviceArgs.GetConnectionString()).vwZenrilioParametrSync.All().FirstOrDefault();
                // No row in the view leaves the list empty, and nothing is logged for it.
                if (parameters != null)
                {
                    // All three conditions must hold. A slot named "Retail" with currency "EUR" is
                    // skipped, and because CompareTo uses a case-sensitive culture comparison,
                    // "pln" does not match either. The string casts yield null for null columns,
                    // which IsNullOrEmpty then rejects.
                    if (!string.IsNullOrEmpty((string)parameters.twp_NazwaCeny1) &&
                        !string.IsNullOrEmpty((string)parameters.twp_WalutaCeny1) &&
                       (((string)parameters.twp_WalutaCeny1).CompareTo("PLN") == 0))
                    {
                        PriceLevelDtoAPI priceLevelDtoAPI = new PriceLevelDtoAPI();
                        // SubiektId is the slot number itself, matching the numeric suffix of the
                        // columns read in this block; every following block repeats the pattern
                        // with its own number.
                        priceLevelDtoAPI.SubiektId = 1;//Between 1 and 10
                        // ZenrilioId is taken from the view as it is, with no check, so a slot may
                        // be returned even when its MultiStoreId column is null or unset.
                        priceLevelDtoAPI.ZenrilioId = parameters.MultiStoreId1;
                        priceLevelDtoAPI.Name = (string)parameters.twp_NazwaCeny1;
                        listOfResults.Add(priceLevelDtoAPI);
                    }

                    // Each block is checked on its own, so the returned ids can have gaps: if only
                    // slots 1 and 3 qualify, the list holds SubiektId 1 and 3.
                    if (!string.IsNullOrEmpty((string)parameters.twp_NazwaCeny2) &&
                        !string.IsNullOrEmpty((string)parameters.twp_WalutaCeny2) &&
                       (((string)parameters.twp_WalutaCeny2).CompareTo("PLN") == 0))
                    {
                        PriceLevelDtoAPI priceLevelDtoAPI = new PriceLevelDtoAPI();
                        priceLevelDtoAPI.SubiektId = 2;//Between 1 and 10
                        // Same unchecked copy from the view as slot 1, so slot 2 can carry a null
                        // or unset ZenrilioId.
                        priceLevelDtoAPI.ZenrilioId = parameters.MultiStoreId2;
                        priceLevelDtoAPI.Name = (string)parameters.twp_NazwaCeny2;
                        listOfResults.Add(priceLevelDtoAPI);
                    }

                    if (!string.IsNullOrEmpty((string)parameters.twp_NazwaCeny3) &&
                        !string.IsNullOrEmpty((string)parameters.twp_WalutaCeny3) &&
                       (((string)parameters.twp_WalutaCeny3).CompareTo("PLN") == 0))
                    {
                        PriceLevelDtoAPI priceLevelDtoAPI = new PriceLevelDtoAPI();
                        priceLevelDtoAPI.SubiektId = 3;//Between 1 and 10
                        priceLevelDtoAPI.ZenrilioId = parameters.MultiStoreId3;
                        priceLevelDtoAPI.Name = (string)parameters.twp_NazwaCeny3;
                        listOfResults.Add(priceLevelDtoAPI);
                    }

                    if (!string.IsNullOrEmpty((string)parameters.twp_NazwaCeny4) &&
                        !string.IsNullOrEmpty((string)parameters.twp_WalutaCeny4) &&
                       (((string)parameters.twp_WalutaCeny4).CompareTo("PLN") == 0))
                    {
                        PriceLevelDtoAPI priceLevelDtoAPI = new PriceLevelDtoAPI();
                        priceLevelDtoAPI.SubiektId = 4;//Between 1 and 10
                        priceLevelDtoAPI.ZenrilioId = parameters.MultiStoreId4;
                        priceLevelDtoAPI.Name = (string)parameters.twp_NazwaCeny4;
                        listOfResults.Add(priceLevelDtoAPI);
                    }

                    if (!string.IsNullOrEmpty((string)parameters.twp_NazwaCeny5) &&
                        !string.IsNullOrEmpty((string)parameters.twp_WalutaCeny5) &&
                       (((string)parameters.twp_WalutaCeny5).CompareTo("PLN") == 0))
                    {
                        PriceLevelDtoAPI priceLevelDtoAPI = new PriceLevelDtoAPI();
                        // Slot 5 follows the same rule set; changing the currency or name rule
                        // means editing all ten blocks alike.
                        priceLevelDtoAPI.SubiektId = 5;//Between 1 and 10
                        priceLevelDtoAPI.ZenrilioId = parameters.MultiStoreId5;
                        priceLevelDtoAPI.Name = (string)parameters.twp_NazwaCeny5;
                        listOfResults.Add(priceLevelDtoAPI);
                    }

                    if (!string.IsNullOrEmpty((string)parameters.twp_NazwaCeny6) &&
                        !string.IsNullOrEmpty((string)parameters.twp_WalutaCeny6) &&
                       (((string)parameters.twp_WalutaCeny6).CompareTo("PLN") == 0))
                    {
                        PriceLevelDtoAPI priceLevelDtoAPI = new PriceLevelDtoAPI();
                        priceLevelDtoAPI.SubiektId = 6;//Between 1 and 10
                        priceLevelDtoAPI.ZenrilioId = parameters.MultiStoreId6;
                        priceLevelDtoAPI.Name = (string)parameters.twp_NazwaCeny6;
                        listOfResults.Add(priceLevelDtoAPI);
                    }

                    if (!string.IsNullOrEmpty((string)parameters.twp_NazwaCeny7) &&
                        !string.IsNullOrEmpty((string)parameters.twp_WalutaCeny7) &&
                       (((string)parameters.twp_WalutaCeny7).CompareTo("PLN") == 0))
                    {
                        PriceLevelDtoAPI priceLevelDtoAPI = new PriceLevelDtoAPI();
                        priceLevelDtoAPI.SubiektId = 7;//Between 1 and 10
                        priceLevelDtoAPI.ZenrilioId = parameters.MultiStoreId7;
                        priceLevelDtoAPI.Name = (string)parameters.twp_NazwaCeny7;
                        listOfResults.Add(priceLevelDtoAPI);
                    }

                    if (!string.IsNullOrEmpty((string)parameters.twp_NazwaCeny8) &&
                        !string.IsNullOrEmpty((string)parameters.twp_WalutaCeny8) &&
                       (((string)parameters.twp_WalutaCeny8).CompareTo("PLN") == 0))
                    {
                        PriceLevelDtoAPI priceLevelDtoAPI = new PriceLevelDtoAPI();
                        priceLevelDtoAPI.SubiektId = 8;//Between 1 and 10
                        priceLevelDtoAPI.ZenrilioId = parameters.MultiStoreId8;
                        priceLevelDtoAPI.Name = (string)parameters.twp_NazwaCeny8;
                        listOfResults.Add(priceLevelDtoAPI);
                    }

                    if (!string.IsNullOrEmpty((string)parameters.twp_NazwaCeny9) &&
                        !string.IsNullOrEmpty((string)parameters.twp_WalutaCeny9) &&
                       (((string)parameters.twp_WalutaCeny9).CompareTo("PLN") == 0))
                    {
                        PriceLevelDtoAPI priceLevelDtoAPI = new PriceLevelDtoAPI();
                        priceLevelDtoAPI.SubiektId = 9;//Between 1 and 10
                        priceLevelDtoAPI.ZenrilioId = parameters.MultiStoreId9;
                        priceLevelDtoAPI.Name = (string)parameters.twp_NazwaCeny9;
                        listOfResults.Add(priceLevelDtoAPI);
                    }

                    // Slot 10 is the last one read; any slot beyond it in the view is not looked
                    // at.
                    if (!string.IsNullOrEmpty((string)parameters.twp_NazwaCeny10) &&
                        !string.IsNullOrEmpty((string)parameters.twp_WalutaCeny10) &&
                       (((string)parameters.twp_WalutaCeny10).CompareTo("PLN") == 0))
                    {
                        PriceLevelDtoAPI priceLevelDtoAPI = new PriceLevelDtoAPI();
                        priceLevelDtoAPI.SubiektId = 10;//Between 1 and 10
                        priceLevelDtoAPI.ZenrilioId = parameters.MultiStoreId10;
                        // Name is the same value that passed the IsNullOrEmpty check, so a
                        // returned entry never has an empty name.
                        priceLevelDtoAPI.Name = (string)parameters.twp_NazwaCeny10;
                        listOfResults.Add(priceLevelDtoAPI);
                    }
                }

                // Logging only when something was found keeps an empty result silent in the log.
                if (listOfResults.Count() > 0)
                    Log.Info($"      Liczba poziomów cen do dodania/aktualizacji: {listOfResults.Count()}");

            }
            catch (Exception exc)
            {
                // The exception is logged here and not rethrown, so the only signal to the caller
                // is the null returned next.
                Log.LogException(exc, true);
                // Any entries already added before the failure are discarded along with the list.
                return null;
            }

            // Reached on success, including when the list is empty.
            return listOfResults;
        }
    }
}
