/*
 * Turns a batch of incoming orders into documents through one SferaAccess. For each order,
 * ProcessOrders checks the payment type against the starting document type and marks the order
 * Error if they do not fit; otherwise it calls MakeFirstDocument, unless the type is NotDefined.
 * MakeFirstDocument translates the ids through _localDB. It then either updates the status of the
 * order document that already exists, or builds, saves and closes a new one. Each order's result
 * goes back through _localDB.MarkDocuments, as Excecuted with the document id or as Error with a
 * message. An exception inside one order is logged and does not stop the batch.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Xml.XPath;
using log4net;

using Simple.Data;

using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.WelnoTec.ExtensionMethods;
using System.Management;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalConnector : ISyncBaseLocalConnector_V2
    {
        public void ProcessOrders(IList<OrderDtoAPI> orders, ServiceArgsDtoAPI serviceArgs)
        {
            Zenrilio.SyncGT.Connector.Security.SecurityVerifier.VerifyAccess(_initializationPassed);

            try
            {
                Log.Info(" Zamówienia");

                // An empty list returns before any SferaAccess is created, and no order is marked.
                if (orders.Count == 0) return; //--|

                using (var sferaAccess_server = new Torrorex.WelnoTec.Sfera.SferaAccess(_serviceArgs))
                {
                    // If GetSfera returns null, the loop is skipped and no order in the batch gets
                    // a status.
                    if (sferaAccess_server.GetSfera( ) != null)
                    {
                        string unsuportedPaymentType;
                        foreach (var order in orders)
                        {
                            Log.Info("  Przetwarzanie zamówienia " + order.ZenrilioId);
                            try
                            {
                                // The out string names the payment type that is not accepted and
                                // becomes the Error message. It is assigned on every call, so the
                                // variable can be shared across iterations.
                                bool paymentTypeIsPossible = _localDB.VerifyPaymentTypeIsPossible(
                                                    order.DocumentInfo.StartingDocumentType, 
                                                    order.DocumentInfo.PaymentType,
                                                    out unsuportedPaymentType);
                                
                                if (!paymentTypeIsPossible)
                                    _localDB.MarkDocuments(order.ZenrilioId.Value, 0, DocStatusAPI.Error, 
                                                        order.DocumentInfo.StartingDocumentType, unsuportedPaymentType);
                                else if (order.DocumentInfo.StartingDocumentType != StartingDocumentTypeAPI.NotDefined)
                                    MakeFirstDocument(order, sferaAccess_server);
                            }
                            catch (Exception exc)
                            {
                                // Exceptions that escape MakeFirstDocument before it marks the
                                // order are only logged here, and that order gets no status. One
                                // example is the warehouse exception from TranslateIds.
                                ExceptionUtilities.LogException(Log, exc, extendedLogging: true);
                            }
                        }
                    }
                }
            }
            catch
            {
                // Reached when the SferaAccess itself fails, in its constructor, GetSfera or
                // Dispose. Every order in the list is then marked Error with the same message,
                // whatever its earlier outcome.
                foreach (var order in orders)
                {
                    _localDB.MarkDocuments(order.ZenrilioId.Value, 0,
                        DocStatusAPI.Error, order.DocumentInfo.StartingDocumentType, "Wystąpił błąd Sfery GT");
                }
            }
        }
                
        /// <summary>
        /// Rewrites the order's ids in place to the local values and returns the same instance.
        /// Only the warehouse is checked: if the translation yields 0 or less, an exception is
        /// thrown. For example, a translated value of 2 is stored, while 0 aborts. Price level,
        /// document category and items are replaced as returned.
        /// </summary>
        private OrderDtoAPI TranslateIds(OrderDtoAPI order)
        {
            Zenrilio.SyncGT.Connector.Security.SecurityVerifier.VerifyAccess(_initializationPassed);

            order.DocumentInfo.PriceLevelId = _localDB.TranslatePriceLevelZenrilioToSubiekt(order.DocumentInfo.PriceLevelId);

            int subiektWarehouseId = _localDB.TranslateWarehouseZenrilioToSubiekt(order.DocumentInfo.WarehouseId);
            if (subiektWarehouseId > 0)
                order.DocumentInfo.WarehouseId = subiektWarehouseId;
            else
                throw new Exception("Błąd magazynu");

            order.DocumentInfo.StartingDocumentCategoryId = _localDB.TranslateDocCategoryZenrilioToSubiekt(order.DocumentInfo.StartingDocumentCategoryId);

            order.Items = _localDB.TranslateItemsZenrilioToSubiekt(order.Items);

            return order;
        }

        /// <summary>
        /// An order without ZenrilioId returns at once and is not marked.
        /// </summary>
        private void MakeFirstDocument(OrderDtoAPI order, Torrorex.WelnoTec.Sfera.SferaAccess sferaAccess)
        {
            Zenrilio.SyncGT.Connector.Security.SecurityVerifier.VerifyAccess(_initializationPassed);

            if (order.ZenrilioId == null)
                return; //--|

            ZenleZa.SuDokument document = null;
            order = TranslateIds(order);
            // actionId stays null unless a document reaches the finally block with an int
            // Identyfikator, and it is the value stored with an Excecuted mark.
            int? actionId = null;
            bool saveDocument = true;
            // Each catch appends its message to this prefix, so a COM failure yields "Błąd: "
            // followed by the translated COM text.
            string errorMsg = "Błąd: ";

            if (_localDB.DocForOrderExists(order.ZenrilioId.Value))
            {
                Log.Info("    Dokument dla zamówienia " + order.ZenrilioId + " istnieje");

                SyncBaseLocalDB syncDB =_localDB as SyncBaseLocalDB;

                // The existing-order path needs the concrete SyncBaseLocalDB. With any other
                // implementation, the order is neither updated nor marked.
                if (syncDB != null)
                {
                    bool orderUpdated = false;
                    try
                    {
                        var orderIdInSubiekt = syncDB.GetProperExistingOrderId(order.ZenrilioId.Value);
                        // When no proper existing order id is found, orderUpdated stays false and
                        // the order is marked Error with the bare "Błąd: " prefix.
                        if (orderIdInSubiekt != null)
                        {
                            Log.Info("    Aktualizowanie statusu zamówienia " + order.ZenrilioId);

                            document = Zenrilio.WelnoTec.Documents.DocGenerator.GetOrderForEdit(sferaAccess, orderIdInSubiekt.Value);
                            // A document that cannot be edited is left unchanged but still closed
                            // in finally, and the order is marked Error.
                            if (document.MoznaEdytowac)
                            {
                                Zenrilio.WelnoTec.Documents.DocGenerator.UpdateOrderStatus(order, document);
                                Zenrilio.WelnoTec.Documents.DocGenerator.Save(document);
                                orderUpdated = true;
                            }
                        }
                    }
                    catch (System.Runtime.InteropServices.COMException exc)
                    {
                        ExceptionUtilities.LogException(Log, exc, extendedLogging: true);
                        errorMsg += ExceptionUtilities.ExtTranslateCOMException(exc, false);
                        // Setting document to null makes finally skip closing it and leaves
                        // actionId null.
                        document = null;
                    }
                    catch (Exception exc)
                    {
                        ExceptionUtilities.LogException(Log, exc, extendedLogging: true);
                        errorMsg += exc.Message;
                        document = null;
                    }
                    finally
                    {
                        if (document != null)
                        {
                            Log.Info("    Zamykanie dokumentu");
                            // Identyfikator is read as an object, and only an int value is taken
                            // as the action id.
                            if (document.Identyfikator is int)
                                actionId = (int)document.Identyfikator;

                            if (saveDocument)
                                document.Zamknij();
                        }

                        // orderUpdated is true only after Save succeeded. Reading actionId.Value
                        // then requires that document's Identyfikator to have been an int.
                        if (orderUpdated)
                        {
                            Log.Info("    Status dokumentu został zaktualizowany");
                            _localDB.MarkDocuments(order.ZenrilioId.Value, actionId.Value, DocStatusAPI.Excecuted,
                                                        order.DocumentInfo.StartingDocumentType, "");
                        }
                        else
                        {
                            Log.Error("    Status dokumentu nie został zaktualizowany");
                            _localDB.MarkDocuments(order.ZenrilioId.Value, 0, DocStatusAPI.Error,
                                                        order.DocumentInfo.StartingDocumentType, errorMsg);
                        }
                    }
                }
            }
            else
            {
                try
                {
                    Log.Info("    Dodawanie pierwszego dokumentu dla zamówienia " + order.ZenrilioId);

                    // Only two starting types create a document, and the bool passed to
                    // MakeMeOrder tells them apart. Any other type throws, which the catch below
                    // turns into an Error mark with "Błąd: Document type not implemented.".
                    switch (order.DocumentInfo.StartingDocumentType)
                    {
                        case StartingDocumentTypeAPI.SalesOrder:
                            document = Zenrilio.WelnoTec.Documents.DocGenerator.MakeMeOrder(sferaAccess, order, false);
                            break;
                        case StartingDocumentTypeAPI.SalesOrderRealization:
                            document = Zenrilio.WelnoTec.Documents.DocGenerator.MakeMeOrder(sferaAccess, order, true);
                            break;
                        default:
                            throw new Exception("Document type not implemented.");
                    }

                    // Defaults to InsertExisting unless the local DB is a SyncBaseLocalDB that
                    // carries V2 sync settings.
                    var clientType = ClientTypeForNotRegisteredUserAPI.InsertExisting;
                    var syncDB = _localDB as SyncBaseLocalDB;
                    if (syncDB != null && syncDB._syncSettingsV2 != null)
                        clientType = syncDB._syncSettingsV2.ClientTypeForNotRegisteredUser;

                    // Fills the document in a fixed order: client with the normal symbol prefix,
                    // then items, additional data, remarks and payments. The status is set last,
                    // and then the document is saved.
                    Zenrilio.WelnoTec.Documents.DocGenerator.Client(document, order, sferaAccess, normalPrefix,
                                            clientType,
                                            _serviceArgs.GetConnectionString());
                    Zenrilio.WelnoTec.Documents.DocGenerator.Items(document, order);
                    Zenrilio.WelnoTec.Documents.DocGenerator.AdditionalData(document, order);
                    Zenrilio.WelnoTec.Documents.DocGenerator.Remarks(document, order);
                    Zenrilio.WelnoTec.Documents.DocGenerator.Payments(document, order, _localDB);

                    Zenrilio.WelnoTec.Documents.DocGenerator.UpdateOrderStatus(order, document);
                    Zenrilio.WelnoTec.Documents.DocGenerator.Save(document);
                    
                    // Flags reports whether it changed the document. Only then is a second Save
                    // done to store those changes.
                    if (Zenrilio.WelnoTec.Documents.DocGenerator.Flags(document, order, 
                                            sferaAccess, _serviceArgs.GetConnectionString()))
                        Zenrilio.WelnoTec.Documents.DocGenerator.Save(document);
                }
                catch(System.Runtime.InteropServices.COMException exc)
                {
                    ExceptionUtilities.LogException(Log, exc, extendedLogging: true);
                    errorMsg += ExceptionUtilities.ExtTranslateCOMException(exc, false);
                    document = null;
                }
                catch (Exception exc)
                {
                    ExceptionUtilities.LogException(Log, exc, extendedLogging: true);
                    errorMsg += exc.Message;
                    document = null;
                }
                finally
                {
                    if (document != null)
                    {
                        Log.Info("    Zamykanie dokumentu");
                        if (document.Identyfikator is int)
                            actionId = (int)document.Identyfikator;

                        if (saveDocument)
                            document.Zamknij();
                    }
                }


                // The outcome depends only on actionId. An exception after the first Save, for
                // example in Flags, nulls the document, so the order is marked Error even though
                // it was saved.
                if (actionId != null)
                {
                    Log.Info("    Dokument został utworzony");
                    _localDB.MarkDocuments(order.ZenrilioId.Value, actionId.Value, DocStatusAPI.Excecuted,
                                                order.DocumentInfo.StartingDocumentType, "");
                }
                else
                {
                    Log.Error("    Dokument nie został utworzony");
                    _localDB.MarkDocuments(order.ZenrilioId.Value, 0, DocStatusAPI.Error,
                                                order.DocumentInfo.StartingDocumentType, errorMsg);
                }
            }
        }
    }
}
