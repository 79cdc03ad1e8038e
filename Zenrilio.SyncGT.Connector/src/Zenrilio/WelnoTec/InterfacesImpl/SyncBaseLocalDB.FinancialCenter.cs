/*
 * Creates a fixed finance contractor through the KontrahenciManager API and looks contractors up
 * by symbol with a direct SQL query. AddFinancialCenter reads the NIP and PESEL check settings
 * from kh_Parametr through the Get helpers. It lowers those settings while the contractor is saved
 * and puts them back in its finally block. The Get helpers read the first kh_Parametr row through
 * Simple.Data and turn a missing row or any error into -1. The Set helpers write through ADO.NET
 * and let exceptions escape. FindFinancialCenter returns the contractor's kh_Id, or -1.
 */
using System;
using System.Linq;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.WelnoTec.ExtensionMethods;
using ZenleZa;
using log4net;
using Simple.Data;
using System.Data.SqlClient;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9, ISyncBaseLocalDB_V8, ISyncBaseLocalDB_V7, ISyncBaseLocalDB_V6, ISyncBaseLocalDB_V5, ISyncBaseLocalDB_V4, ISyncBaseLocalDB_V3, ISyncBaseLocalDB_V2, ISyncBaseLocalDB, IDisposable
    {
        // tworzenie kontrahenta finanse
        private int AddFinancialCenter(KontrahenciManager kontrahenci)
        {
            // Stays -1 when kontrahenci is null or saving fails, so callers get -1 whenever no
            // contractor was created.
            int financialCenterId = -1;
            // Both controls start at -1 so that finally restores nothing if an exception is thrown
            // before they are read.
            int nipControl = -1;
            int peselControl = -1;
            if (kontrahenci != null)
            {
                Kontrahent financialCenter = null;
                try
                {
                    // Only values 4 and 6 are relaxed to 0 for the duration of the insert; any
                    // other value is left as is and nipControl becomes -1 so the finally block skips
                    // the restore.
                    nipControl = GetNIPControl();
                    if (nipControl == 4 || nipControl == 6)
                    {
                        SetNIPControl(0);
                    }
                    else nipControl = -1;

                    // A missing kh_Parametr row or a failed read also gives -1 here, which falls
                    // into the else branch and leaves the setting untouched.
                    peselControl = GetPESELControl();
                    if (peselControl == 4 || peselControl == 6)
                    {
                        SetPESELControl(0);
                    }
                    else peselControl = -1;
                    // The new contractor is only filled in memory until Zapisz is called below.
                    financialCenter = kontrahenci.DodajKontrahenta();
                    financialCenter.Nazwa = "torrorex finanse";
                    financialCenter.NazwaPelna = "torrorex finanse";
                    financialCenter.Symbol =  "TORROREXFINANSE";
                    financialCenter.CentrumKart = true;
                    financialCenter.CentrumRat = true;
                    financialCenter.Typ = KontrahentTypEnum.gtaKontrahentTypDostOdb;
                    financialCenter.PowielNIPBezUI = true;
                    financialCenter.PowielPESELBezUI = true;
                    financialCenter.Zapisz();
                    // Identyfikator is read only after Zapisz has succeeded; if Zapisz throws,
                    // this line is skipped and the exception reaches the catch.
                    financialCenterId = (int)financialCenter.Identyfikator;
                    Log.Info("    Kontrahent " + financialCenter.Symbol + " został dodany");
                }
                catch (Exception ex)
                {
                    ExceptionUtilities.LogException(Log, ex, true);
                    // The original exception has already been logged; an error whose message
                    // contains this code is replaced with a Polish message that points to the NIP
                    // number parameters in the configuration.
                    if (ex.Message.Contains("800414C0"))
                    {
                        throw new Exception("Nie można dodać kontrahenta bez numeru NIP. Nie udało się dodanie centrum płatności. Zmień parametr w konfiguracji: Parametry numerów NIP.");
                    }
                    // Bare throw keeps the original stack trace for all other errors.
                    throw;
                }
                finally
                {
                    // Runs after a successful save and after a rethrow alike, so the contractor
                    // object is closed and the settings are restored in both cases.
                    if (financialCenter != null) financialCenter.Zamknij();
                    // Restores the tax-number check only if it was switched off above (nipControl was
                    // 4 or 6); -1 means it was never changed.
                    if (nipControl > -1) SetNIPControl(nipControl);
                    if (peselControl > -1) SetPESELControl(peselControl);
                }
            }

            return financialCenterId;
        }
        private int GetNIPControl()
        {
            try
            {
                dynamic sql = Database.OpenConnection(_serviceArgs.GetConnectionString()); // SIMPLE.DATA
                // FirstOrDefault takes only the first row; an empty table gives null and therefore
                // -1.
                var kh_parametr = sql.kh_Parametr.All().FirstOrDefault();
                if (kh_parametr != null)
                {
                    // If the column holds NULL, the cast throws and the catch below turns it into
                    // -1.
                    return (int)kh_parametr.khp_KontrolaNIP;
                }
                else
                {
                    return -1;
                }
            }
            catch { return -1; }
        }
        private void SetNIPControl(int value)
        {
            using (SqlConnection connection = new SqlConnection(_serviceArgs.GetConnectionString()))
            {
                connection.Open();
                // There is no WHERE clause, so every row of kh_Parametr gets the value.
                SqlCommand command = new SqlCommand(@"UPDATE kh_Parametr SET khp_KontrolaNIP = @Value", connection);
                command.Parameters.AddWithValue("@Value", value);
                command.ExecuteNonQuery();
            }
        }
        private int GetPESELControl()
        {
            try
            {
                dynamic sql = Database.OpenConnection(_serviceArgs.GetConnectionString()); // SIMPLE.DATA
                var kh_parametr = sql.kh_Parametr.All().FirstOrDefault();
                if (kh_parametr != null)
                {
                    // Reads the same first row as GetNIPControl, with the same -1 fallbacks.
                    return (int)kh_parametr.khp_KontrolaPESEL;
                }
                else
                {
                    return -1;
                }
            }
            catch { return -1; }
        }
        private void SetPESELControl(int value)
        {
            using (SqlConnection connection = new SqlConnection(_serviceArgs.GetConnectionString()))
            {
                connection.Open();
                // Like SetNIPControl, this updates every row and does not catch errors.
                SqlCommand command = new SqlCommand(@"UPDATE kh_Parametr SET khp_KontrolaPESEL = @Value", connection);
                command.Parameters.AddWithValue("@Value", value);
                command.ExecuteNonQuery();
            }
        }
        private int FindFinancialCenter(string symbol)
        {
            int? kontrahentid = null;
            try
            {
                using (SqlConnection connection = new SqlConnection(_serviceArgs.GetConnectionString()))
                {
                    // odczytanie id finansów 
                    connection.Open();

                    using (SqlCommand command = new SqlCommand(@"SELECT kh_Id FROM kh__Kontrahent WHERE kh_Symbol = @Symbol", connection))
                    {
                        command.Parameters.AddWithValue("@Symbol", symbol);

                        // ExecuteScalar returns null when no contractor has this symbol; with
                        // several matches only the first row's kh_Id is used.
                        kontrahentid = (int?)command.ExecuteScalar();

                    }
                }
            }
            catch { }
            // -1 also covers connection or query errors, which the caller cannot tell apart from
            // "not found".
            return kontrahentid.HasValue ? kontrahentid.Value : -1;
        }

    }
}
