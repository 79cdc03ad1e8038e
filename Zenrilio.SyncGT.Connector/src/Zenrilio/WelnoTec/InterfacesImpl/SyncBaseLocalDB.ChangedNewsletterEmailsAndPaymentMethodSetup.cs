/*
 * Removes newsletter rows for a list of emails and makes sure five payment methods exist in the
 * local database, creating a shared financial center first when one is needed.
 * MarkChangedNewsletterEmails uses its own connection and sends any failure to the log.
 * ProcessPaymentMethods opens an SferaAccess, then for each method calls a Check wrapper and, when
 * it returns false, resolves a financial center id and calls the matching Add wrapper. Every Add
 * wrapper goes through AddPayment, which takes the next id from the ins_ident counter row, inserts
 * the form of payment and then advances the counter.
 */
namespace Zenrilio.WelnoTec.InterfacesImpl
{
    // Using directives
    using Zenrilio.ConnectorAPI;
    using Zenrilio.ConnectorAPI.DTO;
    using Zenrilio.WelnoTec.ExtensionMethods;
    using log4net;

    // Using directives
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Data.SqlClient;

    /// <summary>
    /// Class <c>SyncBaseLocalDB</c> implements interface <see cref="Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB"/>.
    /// </summary>
    public partial class SyncBaseLocalDB : Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V9,
        Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V8,
        Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V7,
        Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V6,
        Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V5,
        Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V4,
        Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V3,
        Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB_V2,
        Zenrilio.ConnectorAPI.Interfaces.ISyncBaseLocalDB,
        IDisposable
    {

        /// <summary>
        /// Delete all emails that changed newsletter status
        /// </summary>
        /// <param name="subscribedOrUnsubscribedEmails">Emails to delete</param>
        /// <param name="syncTime">Sync time</param>
        public void MarkChangedNewsletterEmails(IList<string> subscribedOrUnsubscribedEmails, DateTime syncTime)
        {
            // Any failure, including one part-way through the loop, is logged and not rethrown, so
            // deletes already executed stay applied and the caller gets no exception.
            try
            {
                using (var connectionToSqlServer = new SqlConnection(_serviceArgs.GetConnectionString()))
                {
                    connectionToSqlServer.Open();
                    SqlCommand cmd = null;
                    // Each email gets its own DELETE on the same open connection; an empty list
                    // opens the connection and deletes nothing.
                    foreach (var item in subscribedOrUnsubscribedEmails)
                    {
                        // Only rows with mt_Direction = 1 are removed, so rows for the same email
                        // with any other direction value stay in the table.
                        cmd = new SqlCommand("DELETE FROM fnx_Newsletter WHERE mt_Email = @Email AND mt_Direction = 1", connectionToSqlServer);
                        // The email is bound as a parameter instead of being concatenated into the
                        // SQL text.
                        cmd.Parameters.AddWithValue("@Email", item);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, true);
            }
        }

        /// <summary>
        /// Process to fillout new payments
        /// </summary>
        private void ProcessPaymentMethods()
        {
            Log.Info("Fillout - dodanie metod płatności");
            // SferaAccess is disposed when the block ends; when GetSfera returns null the method
            // does nothing and returns without error.
            using (var sfera = new Torrorex.WelnoTec.Sfera.SferaAccess(_serviceArgs))
            {
                if (sfera.GetSfera() != null)
                {
                    // A null customer list ends the method with the exception below, unlike a null
                    // Sfera object, which is skipped without an error.
                    if (sfera.GetCustomers() != null)
                    {
                        // Each of the five blocks below follows the same pattern: a true from the
                        // Check wrapper skips the method, otherwise the center id is looked up by
                        // name again and passed to the Add wrapper.
                        if (!CheckPAYU())
                        {
                            Log.Info("Dodawanie płatności PayU");
                            int financialCenterId = FindFinancialCenter("TORROREXFINANSE");
                            // Zero and negative ids both count as not found, and
                            // AddFinancialCenter is then given the customer list to create the
                            // center.
                            if (financialCenterId <= 0)
                            {
                                Log.Info("Dodawanie centrum finansowego torrorex");
                                financialCenterId = AddFinancialCenter(sfera.GetCustomers());
                            }

                            AddPAYU(financialCenterId);
                        }
                        else
                        {
                            Log.Info("Jest już PayU");
                        }

                        if (!CheckPayPal())
                        {
                            Log.Info("Dodawanie płatności PayPal");
                            int financialCenterId = FindFinancialCenter("TORROREXFINANSE");
                            if (financialCenterId <= 0)
                            {
                                Log.Info("Dodawanie centrum finansowego torrorex");
                                financialCenterId = AddFinancialCenter(sfera.GetCustomers());
                            }

                            AddPayPal(financialCenterId);
                        }
                        else
                        {
                            Log.Info("Jest już PayPal");
                        }

                        if (!CheckDotPay())
                        {
                            Log.Info("Dodawanie płatności Dotpay");
                            int financialCenterId = FindFinancialCenter("TORROREXFINANSE");
                            if (financialCenterId <= 0)
                            {
                                Log.Info("Dodawanie centrum finansowego torrorex");
                                financialCenterId = AddFinancialCenter(sfera.GetCustomers());
                            }

                            AddDotPay(financialCenterId);
                        }
                        else
                        {
                            Log.Info("Jest już Dotpay");
                        }

                        if (!CheckCredit())
                        {
                            Log.Info("Dodawanie płatności kredyt");
                            int financialCenterId = FindFinancialCenter("TORROREXFINANSE");
                            if (financialCenterId <= 0)
                            {
                                Log.Info("Dodawanie centrum finansowego torrorex");
                                financialCenterId = AddFinancialCenter(sfera.GetCustomers());
                            }

                            AddCredit(financialCenterId);
                        }
                        else
                        {
                            Log.Info("Jest już kredyt");
                        }

                        if (!CheckCOD())
                        {
                            Log.Info("Dodawanie płatności za pobraniem");
                            int financialCenterId = FindFinancialCenter("TORROREXFINANSE");
                            if (financialCenterId <= 0)
                            {
                                Log.Info("Dodawanie centrum finansowego torrorex");
                                financialCenterId = AddFinancialCenter(sfera.GetCustomers());
                            }

                            AddCOD(financialCenterId);
                        }
                        else
                        {
                            Log.Info("Jest już pobranie");
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("Nie można pobrać kontrahentów z GT");
                    }
                }
            }
        }

        private void AddCredit(int kh)
        {
            // Credit and AddCOD use type 3, while the three online methods use type 1; CheckCredit
            // looks for the same name and type.
            AddPayment(kh, "Kredyt torrorex", 3);
        }

        private void AddCOD(int kh)
        {
            AddPayment(kh, "Pobranie torrorex", 3);
        }

        private void AddPAYU(int kh)
        {
            AddPayment(kh, "PayU", 1);
        }

        private void AddPayPal(int kh)
        {
            AddPayment(kh, "PayPal", 1);
        }

        private void AddDotPay(int kh)
        {
            AddPayment(kh, "Dotpay", 1);
        }

        /// <summary>
        /// kh is stored as fp_CentId of the new row. Exceptions are not caught here, so they
        /// propagate out of ProcessPaymentMethods.
        /// </summary>
        private void AddPayment(int kh, string name, int type)
        {
            Log.Info($"Dodawanie {name}");
            using (SqlConnection con = new SqlConnection(_serviceArgs.GetConnectionString()))
            {
                con.Open();
                int ident = 0;
                // Reads the current counter value for sl_FormaPlatnosci. The counter row must
                // exist and hold an int, otherwise reading rd[0] or the cast throws before
                // anything is inserted.
                SqlCommand cmd = new SqlCommand("SELECT ido_wartosc FROM ins_ident WHERE ido_nazwa = 'sl_FormaPlatnosci'", con);
                using (SqlDataReader rd = cmd.ExecuteReader())
                {
                    rd.Read();
                    ident = (int)rd[0];
                    rd.Close();
                }
                // The new row gets the counter value as fp_Id, fp_Termin 2, no bank account or
                // credit institution, and fp_Glowna 0. For example, with the counter at 15 the row
                // is inserted with fp_Id 15.
                cmd = new SqlCommand("INSERT INTO [dbo].[sl_FormaPlatnosci] ([fp_Id] " +
                   " ,[fp_Nazwa] " +
                   " ,[fp_Termin] " +
                   "  ,[fp_Typ] " +
                   "  ,[fp_RachBankId] " +
                   "  , [fp_CentId] " +
                   "  ,[fp_InstKredytId] " +
                   "  ,[fp_Glowna]) " +
                   "   VALUES " +
                   "   (@Id " + //fp_Id 
                   " ,@Nazwa " + //fp_Nazwa 
                   " ,2" + //fp_Termin 
                   " ,@Typ" + //fp_Typ 
                   " ,NULL " + //fp_RachBankId  
                   ", @Centrum" + //fp_CentId 
                   ", NULL  " +//fp_InstKredytId 
                   ", 0 ) ", con); //fp_Glowna 
                cmd.Parameters.AddWithValue("@Id", ident);
                cmd.Parameters.AddWithValue("@Nazwa", name);
                cmd.Parameters.AddWithValue("@Centrum", kh);
                cmd.Parameters.AddWithValue("@Typ", type);
                cmd.ExecuteNonQuery();

                // The counter is advanced only after the insert succeeds, so after the example
                // above it reads 16 and the next AddPayment call uses 16; if the insert throws,
                // the counter is left unchanged.
                cmd = new SqlCommand("UPDATE ins_ident SET ido_wartosc = ido_wartosc + 1 WHERE ido_nazwa = 'sl_FormaPlatnosci'", con);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A true result makes ProcessPaymentMethods skip adding credit; the lookup itself is done
        /// by CheckPayment with the given name and type.
        /// </summary>
        private bool CheckCredit()
        {
            return CheckPayment("Kredyt torrorex", 3);
        }

        private bool CheckCOD()
        {
            return CheckPayment("Pobranie torrorex", 3);
        }

        private bool CheckPAYU()
        {
            return CheckPayment("PAYU", 1);
        }

        private bool CheckPayPal()
        {
            return CheckPayment("PayPal", 1);
        }

        private bool CheckDotPay()
        {
            return CheckPayment("Dotpay", 1);
        }
    }
}
