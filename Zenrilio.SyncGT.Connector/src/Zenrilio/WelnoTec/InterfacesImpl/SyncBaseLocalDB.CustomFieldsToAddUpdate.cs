/*
 * Reads custom field names from the local database for synchronisation and returns them as a list
 * holding at most one DTO. GetCustomFieldsToAddUpdate first passes the instance's initialization
 * state to an access check. It then queries a view through a dynamic Simple.Data connection built
 * from the service arguments. Each of eight name columns is copied to the DTO only when it is
 * non-empty, and the number copied is logged. A failure is logged and returned as null rather than
 * thrown, so callers must tell null (error) apart from an empty list (no row).
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using log4net;
using Simple.Data;
using Zenrilio.ConnectorAPI.DTO;
using System.Linq;
using Zenrilio.ConnectorAPI;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.ConnectorAPI.Interfaces;
using Microsoft.Win32;
using System.Management;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, IDisposable
    {

        /// <summary>
        /// The list holds exactly one DTO when the view yields a row, and is empty when it yields
        /// none.
        /// </summary>
        public IList<CustomFieldDtoAPI> GetCustomFieldsToAddUpdate(DateTime syncTime)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            var results = new List<CustomFieldDtoAPI>();
            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
                // Only the first row is read; any further rows are ignored.
                var polaWlasneSync = db.vwZenrilioPoleWlasneSync.All().FirstOrDefault();
                if (polaWlasneSync != null)
                {
                    // Counts only the names actually set; for example, with columns 1 and 3 filled
                    // and the rest empty, the count logged is 2.
                    int iloscPol = 0;
                    // SubiektId is fixed at 1 for the single record, while ZenrilioId is taken
                    // from the row's MultiStoreId.
                    var poleWlasneSync = new CustomFieldDtoAPI { SubiektId = 1, ZenrilioId = polaWlasneSync.MultiStoreId };
                    string text = polaWlasneSync.twp_Nazwa1;
                    if (!String.IsNullOrEmpty(text))
                    {
                        // A null or empty name leaves the matching DTO property at its default
                        // value; the same rule applies to all eight columns.
                        poleWlasneSync.Name1 = text;
                        iloscPol++;
                    }
                    text = polaWlasneSync.twp_Nazwa2;
                    if (!String.IsNullOrEmpty(text))
                    {
                        poleWlasneSync.Name2 = text;
                        iloscPol++;
                    }
                    text = polaWlasneSync.twp_Nazwa3;
                    if (!String.IsNullOrEmpty(text))
                    {
                        poleWlasneSync.Name3 = text;
                        iloscPol++;
                    }
                    text = polaWlasneSync.twp_Nazwa4;
                    if (!String.IsNullOrEmpty(text))
                    {
                        poleWlasneSync.Name4 = text;
                        iloscPol++;
                    }
                    text = polaWlasneSync.twp_Nazwa5;
                    if (!String.IsNullOrEmpty(text))
                    {
                        poleWlasneSync.Name5 = text;
                        iloscPol++;
                    }
                    text = polaWlasneSync.twp_Nazwa6;
                    if (!String.IsNullOrEmpty(text))
                    {
                        poleWlasneSync.Name6 = text;
                        iloscPol++;
                    }
                    text = polaWlasneSync.twp_Nazwa7;
                    if (!String.IsNullOrEmpty(text))
                    {
                        poleWlasneSync.Name7 = text;
                        iloscPol++;
                    }
                    text = polaWlasneSync.twp_Nazwa8;
                    if (!String.IsNullOrEmpty(text))
                    {
                        poleWlasneSync.Name8 = text;
                        iloscPol++;
                    }
                    results.Add(poleWlasneSync);

                    if (results.Count() > 0)
                    {
                        Log.Info("      Liczba pól niestandardowych do dodania/usunięcia: " + iloscPol);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionUtilities.LogException(Log, e, true);
                return null;
            }

            return results;
        }
    }
}
