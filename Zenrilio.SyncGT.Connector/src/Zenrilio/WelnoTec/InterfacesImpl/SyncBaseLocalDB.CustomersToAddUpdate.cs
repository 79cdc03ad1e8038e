/*
 * Builds the list of customers to add or update by reading every row of the
 * vwZenrilioKontrahentSync view through a Simple.Data connection. Each row is mapped onto a
 * CustomerDtoAPI_V3 with its own AddressDtoAPI. The access check runs before any database work.
 * Success returns the list, even when empty. Any exception is logged and turns the result into
 * null.
 */
using System;
using Simple.Data;
using System.Collections.Generic;
using System.Linq;

using log4net;
using log4net.Config;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, IDisposable
    {
        #region ISyncBaseLocalDB_V2 Members

        /// <summary>
        /// Callers must treat null as a failure and an empty list as nothing to sync. The view is
        /// read whole and no filter is applied in this method.
        /// </summary>
        public IList<CustomerDtoAPI> GetCustomersToAddUpdate(DateTime syncTime)
        {
            // Runs the access check on the initialization flag before the connection string is
            // used.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            List<CustomerDtoAPI> customers = new List<CustomerDtoAPI>();
            try
            {
                // The dynamic row exposes the view's columns as properties. A misspelled column
                // name only fails at run time, inside the try.
                foreach (var item in Database.OpenConnection(_serviceArgs.GetConnectionString()).vwZenrilioKontrahentSync.All())
                {
                    var customer = new CustomerDtoAPI_V3();

                    customer.Address = new AddressDtoAPI();
                    // A null SubiektId leaves the DTO property at its default rather than throwing
                    // on the cast.
                    int? vlSubiektId = item.SubiektId;

                    if (vlSubiektId != null)
                        customer.SubiektId = (int)vlSubiektId;
                    customer.ZenrilioId = item.MultiStoreId;
                    bool? vlCustomerIsNaturalPerson = item.CustomerIsNaturalPerson;

                    // Only an explicit true gives Natural. Both null and false give Company, so a
                    // row with no value becomes a company.
                    customer.CustomerType = (vlCustomerIsNaturalPerson != null && (bool)vlCustomerIsNaturalPerson) ? CustomerTypeAPI.Natural : CustomerTypeAPI.Company;


                    string vlCustomerName = item.CustomerName;

                    // Null or empty columns are skipped, so the DTO keeps its default for that
                    // property instead of taking an empty string. The same rule holds for each
                    // text field below.
                    if (!String.IsNullOrEmpty(vlCustomerName))
                        customer.Name = vlCustomerName;


                    string vlCustomerFullName = item.CustomerFullName;

                    if (!String.IsNullOrEmpty(vlCustomerFullName))
                        customer.FullName = vlCustomerFullName;


                    string vlCustomerSymbol = item.CustomerSymbol;

                    if (!String.IsNullOrEmpty(vlCustomerSymbol))
                        customer.Symbol = vlCustomerSymbol;


                    string vlCustomerNIP = item.CustomerNIP;

                    if (!String.IsNullOrEmpty(vlCustomerNIP))
                        customer.NIP = vlCustomerNIP;


                    string vlCustomerREGON = item.CustomerREGON;

                    if (!String.IsNullOrEmpty(vlCustomerREGON))
                        customer.REGON = vlCustomerREGON;


                    string vlCustomerPhone = item.CustomerPhone;
                    if (!String.IsNullOrEmpty(vlCustomerPhone))
                        customer.PhoneNumber = vlCustomerPhone;


                    string vlCustomerEmail = item.CustomerEmail;
                    if (!String.IsNullOrEmpty(vlCustomerEmail))
                        customer.Email = vlCustomerEmail;

                    string vlStreet = item.AddressStreet;
                    if (!String.IsNullOrEmpty(vlStreet))
                        customer.Address.Street = vlStreet;

                    string vlStreetNumber = item.AddressStreetNumber;
                    if (!String.IsNullOrEmpty(vlStreetNumber))
                        customer.Address.StreetNumber = vlStreetNumber;

                    string vlLocalNumber = item.AddressLocalNumber;
                    if (!String.IsNullOrEmpty(vlLocalNumber))
                        customer.Address.LocalNumber = vlLocalNumber;

                    string vlPostCode = item.AddressPostCode;
                    if (!String.IsNullOrEmpty(vlPostCode))
                        customer.Address.PostCode = vlPostCode;

                    string vlCity = item.AddressCity;
                    if (!String.IsNullOrEmpty(vlCity))
                        customer.Address.City = vlCity;


                    // These three address parts are not read from the view and are always sent as
                    // empty strings.
                    customer.Address.Post = "";
                    customer.Address.Community = "";
                    customer.Address.Township = "";

                    string vlCounty = item.AddressCounty;
                    if (!String.IsNullOrEmpty(vlCounty))
                        customer.Address.County = vlCounty;

                    string vlCountry = item.AddressCountry;
                    if (!String.IsNullOrEmpty(vlCountry))
                        customer.Address.Country = vlCountry;

                    // Both ids are copied directly, with no null check.
                    customer.ZenrilioDefaultDiscountId = item.DiscountMultistoreId;
                    customer.ZenrilioPersonalPriceLevelId = item.PriceLevelMultistoreId;

                    customers.Add(customer);
                }
                // The count is logged only when at least one customer was found.
                if (customers.Count() > 0)
                {
                    Log.Info("      Liczba kontrahentów do dodania/aktualizacji: " + customers.Count());
                }
            }
            catch (Exception e)
            {
                // Any rows already mapped are discarded, and the caller gets null rather than a
                // partial list.
                Log.LogException(e, true);
                return null;
            }
            return customers;
        }
        #endregion
    }
}
