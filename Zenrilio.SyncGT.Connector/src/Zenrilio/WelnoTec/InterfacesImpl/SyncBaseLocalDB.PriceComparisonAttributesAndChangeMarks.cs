/*
 * Reads product identification codes from a database view into DTOs for price comparison sites,
 * and resets sync-state rows for given warehouses and pictures. Each public method first runs the
 * access check against the initialization flag, then opens a connection built from the service
 * arguments. The two mark methods translate each incoming identifier to a local one before
 * updating the matching state row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using log4net;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
	public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
	{
		#region atrybuty porównywarek
		/// <summary>
		/// Every row of the view becomes one DTO. On any exception the error is logged and null is
		/// returned, not a partial list, so callers must tell null (failure) apart from an empty
		/// list (no rows).
		/// </summary>
		public IList<ProductAttributesOfPriceComparisonSitesDtoAPI> GetProductAttributesOfPriceComparisonSitesToAddUpdate(DateTime syncTime)
		{
			SecurityVerifier.VerifyAccess(_initializationPassed);
			
			var res = new List<ProductAttributesOfPriceComparisonSitesDtoAPI>();
			
			try
			{
				var db = Database.OpenConnection(_serviceArgs.GetConnectionString());

				foreach (var row in db.vwZenrilioTowarKodySync.All())
				{
					var dto = new ProductAttributesOfPriceComparisonSitesDtoAPI();

					// ID
					dto.SubiektId = row.SubiektId;
					// ZenrilioId is taken from MultiStoreId rather than SubiektId, so it cannot
					// collide with identifiers coming from external connectors.
					dto.ZenrilioId = row.MultiStoreId; // nie zwracamy SubiektowegoID bo to mogłoby kolidować przy spotkaniu z konektorami zewnetrznymi

					// dane
					string columnValue = row.Producent;
					// Null or empty columns leave the DTO property at its default instead of
					// overwriting it with an empty string.
					if (!string.IsNullOrEmpty(columnValue))
						dto.Producer = columnValue;
					dto.ProducerCode = ""; // jeśli nie jest ustawione w wartości przykładowej to przed podstawieniem wartości trzeba wyczyścić
					columnValue = row.KodEAN;
					if (!string.IsNullOrEmpty(columnValue))
						dto.EAN = columnValue;
					columnValue = row.KodISBN;
					if (!string.IsNullOrEmpty(columnValue))
						dto.ISBN = columnValue;
					columnValue = row.KodBLOZ7;
					if (!string.IsNullOrEmpty(columnValue))
						dto.BLOZ7 = columnValue;
					columnValue = row.KodBLOZ12;
					if (!string.IsNullOrEmpty(columnValue))
						dto.BLOZ12 = columnValue;
					columnValue = row.KodUProducenta;
					if (!string.IsNullOrEmpty(columnValue))
						dto.ProducerCode = columnValue;

					res.Add(dto);
				}
				// The count is logged only when at least one DTO was built.
				if (res.Count() > 0)
					Log.Info("      Liczba atrybutów dla porównywarek do dodania/aktualizacji: " + res.Count());
			}
			catch (Exception ex)
			{
				Log.LogException(ex, true);
				return null;
			}   

			return res;
		}
		#endregion


		#region Partial and overloaded methods

		/// <summary>
		/// These change hooks do nothing beyond the access check.
		/// </summary>
		protected void OnPicturesChange(int settings, int oldSettings)
		{
			SecurityVerifier.VerifyAccess(_initializationPassed);
		}

		protected void OnProductsChange(int settings, int oldSettings)
		{
			SecurityVerifier.VerifyAccess(_initializationPassed);
		}		
		#endregion

		/// <summary>
		/// Unlike the attribute query, this has no try/catch, so a database error stops the loop
		/// and propagates to the caller.
		/// </summary>
		public void MarkChangedWarehouses(IList<int> warehousesId)
		{

			SecurityVerifier.VerifyAccess(_initializationPassed);
			var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
			foreach (var mainWarehouse in warehousesId)
			{
				var transalatedId = TranslateWarehouseZenrilioToSubiekt(mainWarehouse);

				// Ids translating to 0 or less are skipped. For example, if input [5, 7]
				// translates to [12, 0], only the row with local id 12 gets its MultiStoreId and
				// both dates cleared and StateId set to 1.
				if (transalatedId > 0)
					db.fnx_StanSynch.UpdateBymt_SubiektWarehouseId(mt_SubiektWarehouseId: transalatedId, mt_MultiStoreId: null, mt_LastSynchDate: null, mt_LastChangeDate: null, mt_StateId: 1);
			}
		}

		public void MarkDeletedPictures(IList<int> deletedPicsZenrilioIds)
		{
			SecurityVerifier.VerifyAccess(_initializationPassed);

			var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
			foreach (var zenrilioPicture in deletedPicsZenrilioIds)
			{
				// As with warehouses, a translated id of 0 or less leaves that picture's row
				// untouched.
				var transalatedId = TranslatePicturesZenrilioToSubiekt(zenrilioPicture);

				if (transalatedId > 0)
					db.fnx_ZdjecieTwSynch.UpdateBymt_SubiektId(mt_SubiektId: transalatedId, mt_MultiStoreId: null, mt_LastSynchDate: null, mt_LastChangeDate: null, mt_StateId: 1);
			}
		}
	}
}
