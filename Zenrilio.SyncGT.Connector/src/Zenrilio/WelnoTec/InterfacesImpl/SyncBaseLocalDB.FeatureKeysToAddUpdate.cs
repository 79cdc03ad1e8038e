/*
 * Reads the rows whose StateId is 1 or 2 from a database view and maps each one to a
 * FeatureKeyDtoAPI, returning the list. Any exception is logged and turned into a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Simple.Data;
using Zenrilio.SyncGT.Connector.Security;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.WelnoTec.ExtensionMethods;
using log4net;
using System.Collections;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
	// ReSharper disable once InconsistentNaming
	public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, IDisposable
	{

		public IList<FeatureKeyDtoAPI> GetFeatureKeysToAddUpdate(DateTime syncTime)
		{
			// This runs outside the try block, so if the check throws, the exception reaches the
			// caller instead of becoming null.
			SecurityVerifier.VerifyAccess(_initializationPassed);

			var featureKeys = new List<FeatureKeyDtoAPI>();

			try
			{
				dynamic db = Database.OpenConnection(_serviceArgs.GetConnectionString());
				dynamic rows = db.vwZenrilioSlWlasciwoscTwSync
					.FindAll(db.vwZenrilioSlWlasciwoscTwSync.StateId == 1 || db.vwZenrilioSlWlasciwoscTwSync.StateId == 2);

				foreach (dynamic row in rows)
				{
					var featureKey = new FeatureKeyDtoAPI();

					int? subiektId = row.SubiektId;
					// When the column is null, SubiektId keeps its default value.
					if (subiektId.HasValue) featureKey.SubiektId = subiektId.Value;
					featureKey.ZenrilioId = (int?)row.MultiStoreId;

					string nazwa = row.Nazwa;
					// A null or empty name leaves Name unset.
					if (!string.IsNullOrEmpty(nazwa)) featureKey.Name = nazwa;

					featureKeys.Add(featureKey);
				}

				if (featureKeys.Count() > 0)
				{
					Log.Info("      Liczba właściwości towarów do dodania/aktualizacji: " + featureKeys.Count());
				}
			}
			catch (Exception ex)
			{
				Log.LogException(ex, true);
				// Null means failure, so callers must tell it apart from an empty list, which
				// means no matching rows.
				return null;
			}

			return featureKeys;
		}
	}
}
