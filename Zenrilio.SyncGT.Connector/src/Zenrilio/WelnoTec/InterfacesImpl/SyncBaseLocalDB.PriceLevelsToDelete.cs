/*
 * Lists the price-level ids that the sync should delete, using the first row of two settings
 * tables. fnx_ParametrSynch maps each of the ten price slots to an mt_MultiStoreId. tw_Parametr
 * holds each slot's name and currency. A slot's id is picked when the slot has no name, or when it
 * is named but priced in a currency other than PLN. The check runs once per slot, in order from 1
 * to 10. Errors are logged and swallowed, so callers always get a list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Zenrilio.ConnectorAPI.Interfaces;
using System.Data.SqlClient;
using System.Runtime;
using System.Management;
using System.Security.Principal;
using System.Security.AccessControl;
using log4net.Core;
using Simple.Data;
using System.Security.Cryptography;
using Zenrilio.SyncGT.Connector;
using ZenleZa;
using Zenrilio.WelnoTec;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        /// <summary>
        /// Returns the ids in slot order without removing duplicates, so two slots that share an id
        /// give that id twice. Example: slot 1 unnamed with id 5, slot 2 named with currency "EUR"
        /// and id 7, slot 3 named with currency "PLN" and id 9. The result is [5, 7]. Slot 3 stays
        /// out because its currency is PLN.
        /// </summary>
        public IList<int> GetPriceLevelsToDelete(DateTime syncTime)
        {
            // Runs before the try block, so anything this check throws reaches the caller instead
            // of being logged and swallowed below.
            SecurityVerifier.VerifyAccess(_initializationPassed);

		    // Created outside the try so the catch path can still return it. That result is empty,
		    // or holds the slots already added when the exception hit.
		    List<int> skasowaneIdentyfikatoryPoziomowCen = new List<int>();
		    try
		    {
			    // Simple.Data returns a dynamic object here, so the table and column names below
			    // are resolved only at runtime. A wrong name fails inside the try and is logged
			    // rather than failing at compile time.
			    var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
			    // Only the first row is read. When the table is empty, FirstOrDefault gives null
			    // and no slot is checked.
			    var parametrySynch = db.fnx_ParametrSynch.All().FirstOrDefault();

			    // Also read from the first row only. Both rows must exist before any id is
			    // collected.
			    var parametrTowaru = db.tw_Parametr.All().FirstOrDefault();

			    // If either settings row is missing, the slot checks are skipped and the method
			    // returns an empty list without logging a count.
			    if (parametrySynch != null && parametrTowaru != null)
			    {
                    // First case: a slot with a null or empty name counts as not in use, so its id
                    // is picked whatever its currency is.
                    if (string.IsNullOrEmpty(parametrTowaru.twp_NazwaCeny1))
                    {
                        // A null column value stays null in the int?, so a slot with no id adds
                        // nothing. The (int) cast on the next line runs only after that check.
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId1;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);                        
                    }
					else if (String.IsNullOrEmpty(parametrTowaru.twp_WalutaCeny1) == false && parametrTowaru.twp_WalutaCeny1.CompareTo("PLN") != 0)
					{                        
						// Second case: a named slot with a currency set. CompareTo uses the
						// current culture and is case-sensitive, so a value like "pln" does not
						// match "PLN" and the slot is picked. A named slot with an empty currency
						// is never picked.
						int? idPoziomuCeny = parametrySynch.mt_MultiStoreId1;
						if (idPoziomuCeny != null)
							skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
					}

                    // Slots 2 to 10 repeat the slot 1 rule with their own name, currency and id
                    // columns. Each slot is checked on its own, so one slot's result does not
                    // affect another's.
                    if (string.IsNullOrEmpty(parametrTowaru.twp_NazwaCeny2))
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId2;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
                    else if (String.IsNullOrEmpty(parametrTowaru.twp_WalutaCeny2) == false && parametrTowaru.twp_WalutaCeny2.CompareTo("PLN") != 0)
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId2;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
                    
                    if (String.IsNullOrEmpty(parametrTowaru.twp_NazwaCeny3))
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId3;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
                    else if (String.IsNullOrEmpty(parametrTowaru.twp_WalutaCeny3) == false && parametrTowaru.twp_WalutaCeny3.CompareTo("PLN") != 0)
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId3;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
                  
                    if (String.IsNullOrEmpty(parametrTowaru.twp_NazwaCeny4))
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId4;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
                    else if (String.IsNullOrEmpty(parametrTowaru.twp_WalutaCeny4) == false && parametrTowaru.twp_WalutaCeny4.CompareTo("PLN") != 0)
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId4;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
                    
                    if (String.IsNullOrEmpty(parametrTowaru.twp_NazwaCeny5))
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId5;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
                    else if (String.IsNullOrEmpty(parametrTowaru.twp_WalutaCeny5) == false && parametrTowaru.twp_WalutaCeny5.CompareTo("PLN") != 0)
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId5;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
                   
                    if (String.IsNullOrEmpty(parametrTowaru.twp_NazwaCeny6))
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId6;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
                    else if (String.IsNullOrEmpty(parametrTowaru.twp_WalutaCeny6) == false && parametrTowaru.twp_WalutaCeny6.CompareTo("PLN") != 0)
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId6;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
                    
                    if (String.IsNullOrEmpty(parametrTowaru.twp_NazwaCeny7))
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId7;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
                    else if (String.IsNullOrEmpty(parametrTowaru.twp_WalutaCeny7) == false && parametrTowaru.twp_WalutaCeny7.CompareTo("PLN") != 0)
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId7;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }

                    if (String.IsNullOrEmpty(parametrTowaru.twp_NazwaCeny8))
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId8;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
                    else if (String.IsNullOrEmpty(parametrTowaru.twp_WalutaCeny8) == false && parametrTowaru.twp_WalutaCeny8.CompareTo("PLN") != 0)
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId8;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }

                    if (String.IsNullOrEmpty(parametrTowaru.twp_NazwaCeny9))
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId9;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
                    else if (String.IsNullOrEmpty(parametrTowaru.twp_WalutaCeny9) == false && parametrTowaru.twp_WalutaCeny9.CompareTo("PLN") != 0)
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId9;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }

                    // Last slot. After this, the list holds at most ten entries, one for each slot
                    // that passed.
                    if (String.IsNullOrEmpty(parametrTowaru.twp_NazwaCeny10))
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId10;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
                    else if (String.IsNullOrEmpty(parametrTowaru.twp_WalutaCeny10) == false && parametrTowaru.twp_WalutaCeny10.CompareTo("PLN") != 0)
                    {
                        int? idPoziomuCeny = parametrySynch.mt_MultiStoreId10;
                        if (idPoziomuCeny != null)
                            skasowaneIdentyfikatoryPoziomowCen.Add((int)idPoziomuCeny);
                    }
			    }

			    // The count is logged only when something was found, so an empty result writes
			    // nothing at Info level.
			    if (skasowaneIdentyfikatoryPoziomowCen.Count() > 0)
				    Log.Info("      Liczba poziomów cen do usunięcia: " + skasowaneIdentyfikatoryPoziomowCen.Count());
		    }
		    catch (Exception ex)
		    {
			    // The exception is logged through the helper and not rethrown. The method then
			    // falls through to return whatever the list holds.
			    ExceptionUtilities.LogException(Log, ex, true);
		    }

		    // Never null. An empty list can mean nothing to delete, missing settings rows, or a
		    // failure early in the try.
		    return skasowaneIdentyfikatoryPoziomowCen;
        }
    }
}
