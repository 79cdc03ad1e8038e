/*
 * Records in the fnx_DocSynch table which starting document an order has, updating the order's row
 * if the lookup finds one and inserting a row otherwise. Access is checked before any database
 * work, and any exception is logged instead of thrown.
 */
using System;
using System.Data.Common;

using Zenrilio.ConnectorAPI;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Enums;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using Dt = System.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
	public partial class SyncBaseLocalDB :  ISyncBaseLocalDB, ISyncBaseLocalDB_V2, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V9, IDisposable
	{

		public void MarkDocuments(int orderId, int startingDocId, DocStatusAPI startingDocStatus, StartingDocumentTypeAPI startingDocType, string description)
		{
			SecurityVerifier.VerifyAccess(_initializationPassed);
			try
			{
				dynamic db = Simple.Data.Database.OpenConnection(_serviceArgs.GetConnectionString());
				dynamic existingRow = db.fnx_DocSynch.FindBymt_MultistoreId(orderId);
				int existingRowId = 0;

				// FindBy returns null when no row matches, so existingRowId stays 0 and the insert branch
				// runs.
				if (existingRow != null)
				{
					existingRowId = (int)existingRow.mt_Id;
				}

				// A matched row whose mt_Id is 0 or negative is treated as missing, so a new row
				// is inserted.
				if (existingRowId > 0)
				{
					// Overwrites every tracked column, so any second-document id, state or type
					// recorded earlier is reset to 0 and the state returns to 1.
					Simple.Data.Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx_DocSynch
						.UpdateBymt_Id(mt_Id: existingRowId, mt_StateId: 1, mt_MultiStoreId: orderId, mt_FirstDocId: startingDocId,
					                                      mt_SecondDocId: 0, mt_FirstStateId: startingDocStatus, mt_SecondStateId: 0, mt_LastChangeDate: DateTime.Now,
					                                      mt_FirstTypeId: startingDocType, mt_SecondTypeId: 0, mt_Description: description);
				}
				else
				{
					// Writes the same values as the update branch, so both paths leave the same
					// row contents.
					Simple.Data.Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx_DocSynch
						.Insert(mt_MultiStoreId: orderId, mt_StateId: 1, mt_FirstDocId: startingDocId, mt_SecondDocId: 0, mt_FirstStateId: startingDocStatus,
					                               mt_SecondStateId: 0, mt_LastChangeDate: DateTime.Now, mt_FirstTypeId: startingDocType, mt_SecondTypeId: 0, mt_Description: description);
				}
			}
			catch (Exception ex)
			{
				// The caller gets no sign that marking failed; the error only reaches the log.
				ExceptionUtilities.LogException(Log, ex, true);
			}
		}
	}
}
