/*
 * Reads the document rows whose StateId is 1 or 2 from a database view and maps each one into a
 * DocumentDtoAPI_V2 for syncing. The method runs inside the partial SyncBaseLocalDB class and uses
 * its shared connection arguments, initialization flag and logger. Any exception is logged and
 * turns the result into null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.ConnectorAPI.Enums;
using Simple.Data;
using System.Data.SqlClient;
using Zenrilio.SyncGT.Connector.Security;
using Zenrilio.WelnoTec.ExtensionMethods;


namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9
    {
        public IList<DocumentDtoAPI> GetDocumentsToAddUpdate(DateTime syncTime)
        {
            // Checks _initializationPassed before any database work is done.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var documents = new List<DocumentDtoAPI>();

            try
            {
                var connection = Database.OpenConnection(_serviceArgs.GetConnectionString());
                // Only rows with StateId 1 or 2 are fetched.
                var records = connection.vwZenrilioDokumentSync.FindAll(connection.vwZenrilioDokumentSync.StateId == 1 || connection.vwZenrilioDokumentSync.StateId == 2);
       
                foreach (var record in records)
                {
                    var document = new DocumentDtoAPI_V2();
                    document.ZenrilioId = record.MultiStoreId;
                    document.Description = record.Description;
                    document.StartingDocId = record.firstDocId;
                    // A null type code falls back to Undefined. A non-null code is cast as it is,
                    // even if the enum has no member for that value.
                    document.StartingDocKind = (StartingDocumentTypeAPI)(record.firstDocTyp ?? (int)StartingDocumentTypeAPI.Undefined);
                    document.StartingDocNumber = record.firstDocNrPelny;
                    document.StartingDocStatus = (DocStatusAPI)(record.firstDocStatus ?? (int)DocStatusAPI.Undefined);
                    // The explicit bool cast needs a non-null isPaid. If isPaid is null, the
                    // exception goes to the catch block and the whole call returns null.
                    document.StartingDocPaymentStatus = (bool)record.isPaid ? DocumentPaymentStatusAPI.TRUE : DocumentPaymentStatusAPI.FALSE;
                    string documentNumber = record.firstDocRealisationDocumentNumber;
                    if (!string.IsNullOrEmpty(documentNumber))
                    {
                        document.StartingDocPaymentRealisationDocumentNumber = documentNumber;
                    }
                    else
                    {
                        // An empty string is stored instead of null, so the DTO never carries null
                        // here.
                        document.StartingDocPaymentRealisationDocumentNumber = "";
                    }
                    // A realised document with a realisation number is reported as Zatwierdzony
                    // under that number. For example, status Zrealizowany with realisation "FV/7"
                    // becomes Zatwierdzony with StartingDocNumber "FV/7".
                    if (document.StartingDocStatus == DocStatusAPI.Zrealizowany && !string.IsNullOrEmpty(documentNumber))
                    {
                        document.StartingDocStatus = DocStatusAPI.Zatwierdzony;
                        document.StartingDocNumber = documentNumber;
                    }
                    // WarehousesIds always ends up with exactly one entry: the positive
                    // WarehouseId, or 0 when it is null or not positive.
                    if (record.WarehouseId != null && ((int)record.WarehouseId > 0))
                    {
                        document.WarehousesIds = new List<int>();
                        document.WarehousesIds.Add(record.WarehouseId);
                    }
                    else
                    {
                        document.WarehousesIds = new List<int>() { 0 };
                    }
                    documents.Add(document);
                }
                if (documents.Count() > 0)
                {
                    Log.Info("      Liczba dokumentów do dodania/aktualizacji: " + documents.Count());
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                // Returning null lets callers tell a failure apart from an empty list.
                return null;
            }

            return documents;
        }
    }
}
