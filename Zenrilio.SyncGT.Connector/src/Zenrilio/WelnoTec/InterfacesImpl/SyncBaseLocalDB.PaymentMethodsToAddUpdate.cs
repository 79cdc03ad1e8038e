/*
 * Reads payment methods waiting for sync from a database view and turns each row into a
 * PaymentMethodDtoAPI for the connector. One method does it all: it checks access, opens a
 * Simple.Data connection, filters the view by state, and maps each row's nullable columns and type
 * code onto the DTO. Any exception is logged and gives null instead of a list, so callers must
 * handle null apart from an empty result.
 */
#region Using Statements

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

using Zenrilio.ConnectorAPI;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;

using log4net;

using Simple.Data;

#endregion

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB
        : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7,
          ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4,
          ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        #region Private members


        #endregion

        #region GetPaymentMethodsToAddUpdate

        public IList<PaymentMethodDtoAPI> GetPaymentMethodsToAddUpdate(DateTime syncTime)
        {
            // The access check comes before the connection is opened, so no database work happens
            // first.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var result = new List<PaymentMethodDtoAPI>();

            try
            {
                dynamic db = Database.OpenConnection(_serviceArgs.GetConnectionString());
                // Only rows whose StateId is 1 or 2 are returned, and Simple.Data builds the
                // filter from the dynamic member expression.
                dynamic rows = db.vwZenrilioPlatnoscSync
                    .FindAll(db.vwZenrilioPlatnoscSync.StateId == 1 || db.vwZenrilioPlatnoscSync.StateId == 2);

                foreach (var row in rows)
                {
                    PaymentMethodDtoAPI paymentMethod = new PaymentMethodDtoAPI();

                    int? subiektId;

                    subiektId = row.SubiektId;
                    // When the column is null, SubiektId keeps the DTO's default value.
                    if (subiektId.HasValue) paymentMethod.SubiektId = subiektId.Value;

                    // ZenrilioId stays nullable, so a row with no MultiStoreId keeps null.
                    paymentMethod.ZenrilioId = (int?)row.MultiStoreId;

                    string name = row.fp_Nazwa;
                    // A null or empty name leaves Name at its default instead of setting an empty
                    // string.
                    if (!string.IsNullOrEmpty(name)) paymentMethod.Name = name;

                    // Other is the fallback: a null fp_Typ or any code besides 1 and 3 keeps it,
                    // so 3 gives Transfer while 2 stays Other.
                    paymentMethod.PaymentMethodType = PaymentMethodTypeAPI.Other;

                    int? dbValue = row.fp_Typ;
                    if (dbValue.HasValue)
                    {
                        if (dbValue.Value == 1)
                            paymentMethod.PaymentMethodType = PaymentMethodTypeAPI.Card;
                        else if (dbValue.Value == 3)
                            paymentMethod.PaymentMethodType = PaymentMethodTypeAPI.Transfer;
                    }

                    result.Add(paymentMethod);
                }

                // The count is logged only when at least one row matched.
                if (result.Count() > 0)
                {
                    Log.Info("      Liczba sposobów płatności do dodania/aktualizacji: " + result.Count());
                }
            }

            catch (Exception e)
            {
                Log.LogException(e, true);
                // Returning null here lets callers tell a failure apart from an empty list when no
                // rows match.
                return null;
            }

            return result;
        }

        #endregion
    }
}
