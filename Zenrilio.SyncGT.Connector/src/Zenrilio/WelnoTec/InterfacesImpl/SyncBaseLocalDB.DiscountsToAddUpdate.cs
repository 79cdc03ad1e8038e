/*
 * Reads every row of a discount sync view from the local database, maps each to a transaction
 * discount DTO, logs how many there are, and returns the list. Access is checked before the query;
 * any exception during reading is logged and turns the result into null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.Principal;
using Simple.Data;
using log4net;
using log4net.Config;
using ZenleZa;
using Zenrilio.ConnectorAPI;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9
    {

        public IList<DiscountDtoAPI> GetDiscountsToAddUpdate(DateTime syncTime)
        {
            // This runs outside the try, so any exception it throws reaches the caller instead of
            // being logged here.
            SecurityVerifier.VerifyAccess(_initializationPassed);
            var discountsDtoToAddUpdate = new List<DiscountDtoAPI>();
            try
            {
                // Rows come back as dynamic records, so a missing column fails only at runtime and
                // ends in the catch below.
                foreach (var rabat in Database.OpenConnection(_serviceArgs.GetConnectionString()).vwZenrilioSlRabatSync.All())
                {
                    var discount = new DiscountDtoAPI();
                    discount.SubiektId = rabat.SubiektId;
                    discount.ZenrilioId = rabat.MultiStoreId;
                    // Each row becomes a transaction discount whatever its columns hold.
                    discount.DiscountType = DiscountTypeAPI.TransactionDiscount;
                    discount.Name = rabat.NazwaRabatu;
                    discount.Percent = rabat.ProcentRabatu;
                    discountsDtoToAddUpdate.Add(discount);
                }

                // An empty view skips the log line and still returns an empty list, not null.
                if (discountsDtoToAddUpdate.Count() > 0)
                {
                    Log.Info("      Liczba rabatów do dodania/aktualizacji: " + discountsDtoToAddUpdate.Count());
                }

            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                // Null marks a failed read, which callers can tell apart from the empty list of a
                // successful read.
                return null;
            }

            return discountsDtoToAddUpdate;
        }
    }
}
