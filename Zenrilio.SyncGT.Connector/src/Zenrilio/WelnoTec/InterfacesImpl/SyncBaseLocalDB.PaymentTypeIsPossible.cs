/*
 * Decides whether a requested payment type is allowed by reading flags from the first row of the
 * su_Parametr table through a Simple.Data dynamic connection. The check runs only after
 * SecurityVerifier accepts _initializationPassed, and each case that reads a flag opens its own
 * connection from _serviceArgs.
 */
using System;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncGT.Connector.Security;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, IDisposable
    {
        #region Public methods

        /// <summary>
        /// Returns true when the flag for the payment type is set; otherwise returns false with a
        /// message specific to that type. On a true return errorMessage still holds the generic
        /// default, so it carries meaning only after false.
        /// </summary>
        public bool VerifyPaymentTypeIsPossible(StartingDocumentTypeAPI startingDocType, PaymentTypeAPI paymentType, out string errorMessage)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);
            // An out parameter must be set on every path, so the default is assigned before the
            // switch; payment types with no case end at the final false with this text.
            errorMessage = "Wystąpił błąd sposobu płatności";
            dynamic paymentSetting;
            switch (paymentType)
            {
                case PaymentTypeAPI.Credit:
                case PaymentTypeAPI.CreditUsed:
                    paymentSetting = Database.OpenConnection(_serviceArgs.GetConnectionString()).su_Parametr.All().FirstOrDefault().su_KredytSpr;
                    // A null column value counts as disabled, and only a stored true allows the
                    // type; the dynamic value is cast to bool before the test.
                    if (paymentSetting != null && (bool)paymentSetting)
                        return true;
                    errorMessage = "W Subiekcie wyłączony jest parametr sprzedaży na kredyt";
                    break;
                case PaymentTypeAPI.Transfer:
                    paymentSetting = Database.OpenConnection(_serviceArgs.GetConnectionString()).su_Parametr.All().FirstOrDefault().su_PrzelewSpr;
                    if (paymentSetting != null && (bool)paymentSetting)
                        return true;
                    errorMessage = "W Subiekcie wyłączony jest parametr płatności przelewem";
                    break;
                case PaymentTypeAPI.Card:
                    paymentSetting = Database.OpenConnection(_serviceArgs.GetConnectionString()).su_Parametr.All().FirstOrDefault().su_KartaSpr;
                    if (paymentSetting != null && (bool)paymentSetting)
                        return true;
                    errorMessage = "W Subiekcie wyłączony jest parametr płatności kartami";
                    break;
                case PaymentTypeAPI.CardUsed:
                    paymentSetting = Database.OpenConnection(_serviceArgs.GetConnectionString()).su_Parametr.All().FirstOrDefault().su_KartaSpr;
                    if (paymentSetting != null && (bool)paymentSetting)
                        return true;
                    errorMessage = "W Subiekcie wyłączony jest parametr płatności kartami";
                    break;
                case PaymentTypeAPI.Other:
                    paymentSetting = Database.OpenConnection(_serviceArgs.GetConnectionString()).su_Parametr.All().FirstOrDefault().su_KartaSpr;
                    if (paymentSetting != null && (bool)paymentSetting)
                        return true;
                    errorMessage = "W Subiekcie wyłączony jest parametr płatności kartami";
                    break;
                // Cash needs no flag and is accepted without opening a connection.
                case PaymentTypeAPI.Cash:
                    return true;
            }
            return false;
        }
        #endregion
    }
}
