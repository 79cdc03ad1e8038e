/*
 * Builds the list of producers to add or update in a sync by reading rows whose StateId is 1 or 2
 * from a database view and mapping each row onto a ProducerDtoAPI. Null row values leave the
 * matching DTO fields at their defaults. The count is logged only when the list is non-empty. Any
 * exception inside the try block is logged and turned into a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Simple.Data;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.WelnoTec.ExtensionMethods;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using Zenrilio.SyncGT.Connector;
using Zenrilio.SyncGT.Connector.Security;
using Zenrilio.ConnectorAPI;
using System.Reflection;
using log4net;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB
    {
        #region ISyncBaseLocalDB_V2
        public IList<ProducerDtoAPI> GetProducersToAddUpdate(DateTime syncTime)
        {
            // This check sits outside the try block, so anything it throws reaches the caller
            // instead of being logged and turned into null.
            SecurityVerifier.VerifyAccess(_initializationPassed);
            List<ProducerDtoAPI> producers = new List<ProducerDtoAPI>();

            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

                // Rows with any StateId other than 1 or 2 are left out. Because the query runs
                // inside the try, database failures end in the catch below.
                var rows = db.vwZenrilioProducentSync.FindAll(db.vwZenrilioProducentSync.StateId == 1 || db.vwZenrilioProducentSync.StateId == 2);

                foreach (var row in rows)
                {
                    ProducerDtoAPI producer = new ProducerDtoAPI();

                    // A null SubiektId skips the assignment, so the DTO keeps its default value
                    // for that property.
                    int? subiektId = row.SubiektId;

                    if (subiektId != null)
                        producer.SubiektId = (int)subiektId;

                    int? multistoreid = row.MultiStoreId;

                    // ZenrilioId is copied as is, so a null MultiStoreId stays null on the DTO.
                    producer.ZenrilioId = multistoreid;

                    string kh_Symbol = row.kh_Symbol;

                    // Null or empty strings are skipped here and in the blocks below. For example,
                    // a kh_Symbol of "" leaves Symbol at its default instead of setting it to "".
                    if (!String.IsNullOrEmpty(kh_Symbol))
                        producer.Symbol = kh_Symbol;

                    string kh_REGON = row.kh_REGON;

                    if (!String.IsNullOrEmpty(kh_REGON))
                        producer.REGON = kh_REGON;

                    string kh_WWW = row.kh_WWW;

                    if (!String.IsNullOrEmpty(kh_WWW))
                        producer.WWW = kh_WWW;

                    string kh_EMail = row.kh_EMail;

                    if (!String.IsNullOrEmpty(kh_EMail))
                        producer.Email = kh_EMail;

                    string adr_Nazwa = row.adr_Nazwa;

                    if (!String.IsNullOrEmpty(adr_Nazwa))
                        producer.Name = adr_Nazwa;

                    string adr_NazwaPelna = row.adr_NazwaPelna;

                    if (!String.IsNullOrEmpty(adr_NazwaPelna))
                        producer.FullName = adr_NazwaPelna;

                    string adr_NIP = row.adr_NIP;

                    if (!String.IsNullOrEmpty(adr_NIP))
                        producer.NIP = adr_NIP;

                    string adr_Telefon = row.adr_Telefon;

                    if (!String.IsNullOrEmpty(adr_Telefon))
                        producer.Phone = adr_Telefon;

                    string adr_Faks = row.adr_Faks;

                    if (!String.IsNullOrEmpty(adr_Faks))
                        producer.Fax = adr_Faks;

                    producers.Add(producer);
                }

                // When no rows match, nothing is logged and an empty list is returned, not null.
                if (producers.Count() > 0)
                {
                    Log.Info("      Liczba producentów do dodania/aktualizacji: " + producers.Count());
                }
            }
            catch (Exception e)
            {
                // Callers must tell a null result (failure) apart from an empty list (nothing to
                // sync).
                Log.LogException(e, true);
                return null;
            }

            return producers;
        }
        #endregion ISyncBaseLocalDB_V2
    }
}
