/*
 * Translates order items' product ids into ids from the local tw__Towar product table, changing
 * each item in place and returning the same collection. For each row it tries three lookups in
 * order: the fnx_TowarSynch mapping keyed by the incoming ProductId, then tw__Towar by Symbol,
 * then by Name. The first lookup that yields a positive id wins. That id is then checked against
 * tw__Towar by id. A miss or an exception leaves ProductId at -1.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Zenrilio.SyncGT.Connector.Security;
using Simple.Data;
using ZenleZa;
using System.Windows.Forms;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.ConnectorAPI.DTO;
using log4net;
using Zenrilio.ConnectorAPI;
using System.Management;
using Zenrilio.WelnoTec.ExtensionMethods;
using System.Reflection.Emit;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        public ICollection<OrderItemDtoAPI> TranslateItemsZenrilioToSubiekt(ICollection<OrderItemDtoAPI> items)
        {
            // Runs once before any row is read or changed.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            foreach (var row in items)
            {
                try
                {
                    // The incoming ProductId is the mapping key, and a mapping counts only if
                    // mt_SubiektId is set and positive. For example, a mapping of 15 to 402 sets
                    // ProductId to 402.
                    dynamic towarSynchro = Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx_TowarSynch.FindBymt_HistoryMultistoreId(row.ProductId);
                    if (towarSynchro != null && towarSynchro.mt_SubiektId != null && towarSynchro.mt_SubiektId > 0)
                    {
                        row.ProductId = towarSynchro.mt_SubiektId;
                    }
                    else
                    {
                        // The fallbacks compare the item's Symbol, then its Name, with tw__Towar,
                        // and each lookup opens its own connection.
                        towarSynchro = Database.OpenConnection(_serviceArgs.GetConnectionString()).tw__Towar.FindBytw_Symbol(row.Symbol);
                        if (towarSynchro != null && towarSynchro.tw_Id != null && towarSynchro.tw_Id > 0)
                        {
                            row.ProductId = towarSynchro.tw_Id;
                        }
                        else
                        {
                            towarSynchro = Database.OpenConnection(_serviceArgs.GetConnectionString()).tw__Towar.FindBytw_Nazwa(row.Name);
                            if (towarSynchro != null && towarSynchro.tw_Id != null && towarSynchro.tw_Id > 0)
                            {
                                row.ProductId = towarSynchro.tw_Id;
                            }
                            else
                            {
                                // -1 marks an item for which no lookup matched.
                                row.ProductId = -1;
                            }
                        }
                    }
                    if(row.ProductId > 0)
                    {
                        // A mapped id may have no tw__Towar row, so the id is confirmed here and
                        // reset to -1 when no row is found.
                        towarSynchro = Database.OpenConnection(_serviceArgs.GetConnectionString()).tw__Towar.FindBytw_Id(row.ProductId);
                        if (towarSynchro == null || towarSynchro.tw_Id == null)
                        {
                            row.ProductId = -1;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The failure is logged for this row only, so the remaining rows are still
                    // translated.
                    ExceptionUtilities.LogException(Log, ex, true);
                    row.ProductId = -1;
                }
            }

            return items;
        }

    }
}
