/*
 * Reads all rows of a promotions database view through a Simple.Data dynamic connection, maps each
 * row to a PromotionDtoAPI and returns the list of promotions to add or update. Access is verified
 * against the shared initialization flag before any query runs. On any exception the error is
 * logged and null is returned instead of a partial list.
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
    /// <summary>
    /// Jest to instancja klasy <see cref="ISyncBaseLocalDB"/>, która wykorzystywana jest podczas funkcjonowania aplikacji Łącznika
    /// do synchronizacji bazy danych bezpośrednio z programem do obsługi sklepu (za pomocą obiektu danych). Dostarczone tu zostały implementacje listy metod, które są 
    /// wykorzystywane pomiędzy programem a Łącznikiem. 
    /// </summary>
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        #region Statyczne pola



        #endregion












        #region Metody interfejsu ISyncBaseLocalDB			

        #region Promocje


        #region 1. Pobranie listy promocji do dodania/aktualizacji



        public IList<PromotionDtoAPI> GetPromotionsToAddUpdate(DateTime syncTime)
        {
            // Runs before the connection is opened, so the query happens only after this check on
            // the initialization flag.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var list = new List<PromotionDtoAPI>();

            try
            {
                // ReSharper disable once LoopCanBeConvertedToQuery
                foreach (var row in Database.OpenConnection(_serviceArgs.GetConnectionString()).vwZenrilioPromocjaSync.All())
                {
                    // Read into a nullable int so that a NULL in the view can be detected; in that
                    // case the DTO's SubiektId keeps its default value.
                    int? subiektId = row.SubiektId;

                    // The row is dynamic, so each property name on the right must match a column
                    // name of the view.
                    var promotion = new PromotionDtoAPI
                    {
                        ZenrilioId = row.MultiStoreId,


                        Symbol = row.PromotionSymbol,
                        Name = row.PromotionName,
                        Description = row.PromotionDescription,
                        From = row.PromotionFrom,
                        To = row.PromotionTo,
                        ForAllProducts = row.PromotionForAllProducts,
                        ForAllPriceLevels = row.PromotionForAllPriceLevels,
                        PercentDiscount = row.PromotionPercentDiscount
                    };

                    if (subiektId.HasValue)
                    {
                        promotion.SubiektId = subiektId.Value;
                    }


                    list.Add(promotion);
                }

                // Logs only when at least one promotion was read; an empty view yields an empty
                // list with no log entry.
                if (list.Count() > 0)
                {
                    Log.Info($"      Liczba promocji do dodania/aktualizacji: {list.Count()}");
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                // Returning null lets callers tell a failed read apart from an empty result.
                return null;
            }
            return list;






        }
        #endregion

        #endregion
        #endregion
    }
}
