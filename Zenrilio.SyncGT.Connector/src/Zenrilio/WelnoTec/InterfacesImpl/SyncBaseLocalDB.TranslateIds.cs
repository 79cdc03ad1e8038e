using System;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using log4net;
using Simple.Data;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, IDisposable
    {

        // konwersja id magazynu Feniksa na id magazynu w programie Subiekt
        // uwaga: id w baza Feniksa jest niejawnym polem Feniksa nazwanym
        // mt_MultistoreId, sprawadzenie odbywa się na tym polu
        public int TranslateWarehouseZenrilioToSubiekt(int zenrilioId)
        {
            // This check runs outside the try, so its exception reaches the caller instead of
            // becoming -1.
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // -1 is the "no match" value that callers test for.
            int result = -1;
            try
            {
                // A new connection is opened for each lookup.
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
                // Simple.Data builds this finder from the column name after FindBy, so renaming
                // the column breaks it only at run time. It returns null when no row matches,
                // which leaves the -1 result.
                var syncRow = db.fnx_MagazynSynch.FindBymt_MultistoreId(zenrilioId);
                if (syncRow != null)
                    return (int)syncRow.mt_SubiektId;
            }
            catch (Exception ex)
            {
                // Any failure, including a null mt_SubiektId that cannot be cast to int, is logged
                // and returns -1, the same value as "not found"; callers cannot tell the two
                // apart.
                Log.LogException(ex, true);
                return -1;
            }

            return result;
        }

        //  konwersja id kategorii Feniksa na id kategorii w programie Subiekt
        // uwaga: id w baza Feniksa jest niejawnym polem Feniksa nazwanym
        // mt_MultistoreId, sprawadzenie odbywa się na tym polu
        public int TranslateDocCategoryZenrilioToSubiekt(int zenrilioId)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            int result = -1;
            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
                var syncRow = db.fnx_KategoriaSynch.FindBymt_MultistoreId(zenrilioId);
                if (syncRow != null)
                    return (int)syncRow.mt_SubiektId;
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                return -1;
            }

            return result;
        }

        //  konwersja id zdjęcia Feniksa na id zdjęcia w programie Subiekt
        // uwaga: id w baza Feniksa jest niejawnym polem Feniksa nazwanym
        // mt_MultistoreId, sprawadzenie odbywa się na tym polu
        public int TranslatePicturesZenrilioToSubiekt(int zenrilioId)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            int result = -1;
            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
                var syncRow = db.fnx_ZdjecieTwSynch.FindBymt_MultistoreId(zenrilioId);
                if (syncRow != null)
                    return (int)syncRow.mt_SubiektId;
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                return -1;
            }

            return result;
        }

        //  konwersja id towaru Feniksa na id towaru w programie Subiekt
        // uwaga: id w baza Feniksa jest niejawnym polem Feniksa nazwanym
        // mt_HistoryMultistoreId, sprawadzenie odbywa się na tym polu
        public int TranslateProductZenrilioToSubiekt(int zenrilioId)
        {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            int result = -1;
            try
            {
                var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
                // Products are matched on mt_HistoryMultistoreId, not mt_MultistoreId as the other
                // lookups are; a product id matched against mt_MultistoreId would find another row
                // or none.
                var syncRow = db.fnx_TowarSynch.FindBymt_HistoryMultistoreId(zenrilioId);
                if (syncRow != null)
                    return (int)syncRow.mt_SubiektId;
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                return -1;
            }

            return result;
        }
    }
}
