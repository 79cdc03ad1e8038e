/*
 * Selects group rows in state 1 or 2 from a local database view and maps each one into a
 * GroupDtoAPI for synchronization. An access check runs first. A database connection is then
 * opened from the service arguments' connection string. Any failure after that is logged and
 * returns null instead of a list, so callers must handle both null and an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.SyncGT.Connector.Security;
using log4net;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6,
                                           ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2,
                                           ISyncBaseLocalDB, IDisposable
    {

        #region POBIERANIE GRUP

        /// <summary>
        ///     Pobiera z lokalnej bazy grypy, które zostały wprowadzone/zmodyfikowane od ostatniej
        ///     synchronizacji
        /// </summary>
        /// <param name="syncTime">Czas poprzedniej synchronizacji</param>
        /// <returns>Lista grup do synchronizacji</returns>
        public IList<GroupDtoAPI> GetGroupsToAddUpdate(DateTime syncTime)
        {
			// This check sits outside the try block, so anything it throws skips the catch below
			// and reaches the caller.
			SecurityVerifier.VerifyAccess(_initializationPassed);
	
			try
			{
				var groups = new List<GroupDtoAPI>();
				var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

				// Only rows whose StateId is 1 or 2 are selected; rows in any other state are left
				// out.
				dynamic dbgroups = db.vwZenrilioGrupaTwSync.FindAll(db.vwZenrilioGrupaTwSync.StateId == 1 ||
																    db.vwZenrilioGrupaTwSync.StateId == 2);
				
				foreach (var dbgroup in dbgroups)
				{
					var group = new GroupDtoAPI();

					int? subiektId = dbgroup.SubiektId;
					// A null SubiektId leaves the DTO default in place; ZenrilioId, by contrast,
					// keeps the null.
					if (subiektId.HasValue) group.SubiektId = subiektId.Value;

					int? multiStoreId = dbgroup.MultiStoreId;
					group.ZenrilioId = multiStoreId;

					string grtName = dbgroup.grt_Nazwa;
					// A null or empty name leaves the DTO's default Name in place.
					if (!string.IsNullOrEmpty(grtName)) group.Name = grtName;

					groups.Add(group);
				}

				// The count is logged only when at least one group was found.
				if (groups.Count() > 0)
					Log.Info("      Liczba grup do dodania/aktualizacji: " + groups.Count());

				return groups;
			}
			catch (Exception ex)                                                                                                                                
			{
				// A failure returns null, not an empty list, so callers can tell a failed read
				// from a read that found no groups.
				Log.LogException(ex, true);
				return null;
			}
		}

		#endregion POBIERANIE GRUP
	}
}
