/*
 * Maps the customer of an order arriving from the cloud store onto a local customer record, and
 * keeps several side tables in step with that record. ProcessCustomerFromCloud looks up the cloud
 * customer id in fnx_KontrahentSklepuSynch with plain SQL. It then works through SferaAccess
 * either to refresh the existing record or to create a regular or one-time customer, copying
 * names, addresses, phones, email and newsletter consent from the order. Around each Sfera save,
 * direct SQL on the shared static connection string writes the sync mapping, fnx_KlientSynch and
 * fnx_Newsletter rows. The static IsKhTheSameAsInvoiceData fuzzily compares a stored address with
 * invoice data, and MarkKhNewsletter changes one customer's consent and logs it.
 */
namespace Zenrilio.SyncGT.Connector.Clients
{
    using System;
    using System.Data.SqlClient;

    using ZenleZa;

    using log4net;
    using Torrorex.WelnoTec.Sfera;

    using Zenrilio.ConnectorAPI.DTO;
    using Zenrilio.ConnectorAPI.Enums;
    using Zenrilio.WelnoTec;
    using Zenrilio.WelnoTec.ExtensionMethods;
    using Simple.Data;

    public class KhGenerator
    {
        /// <summary>
        /// Static, so each constructor call replaces the connection string used by every instance,
        /// including those created earlier; only MarkKhNewsletter and IsKhTheSameAsInvoiceData take
        /// their own.
        /// </summary>
        private static string _connectionString;

        public KhGenerator(String connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Opens a fresh connection per call and returns the first column of the first row.
        /// ExecuteScalar gives null when no row comes back, and errors are logged and also turned
        /// into null, so callers cannot tell "not found" from "query failed".
        /// </summary>
        protected object GetScalarValueFromLocalDBSql(string sql)
        {
            try
            {
                using (var con = new SqlConnection(_connectionString))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, con))
                    {
                        return cmd.ExecuteScalar();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                return null;
            }
        }

        /// <summary>
        /// Looks up the local id mapped to a cloud customer id, ignoring mapping rows whose
        /// mt_StateId is 3; the cloud id is formatted straight into the SQL text.
        /// </summary>
        protected int? GetLocalCustomerId(int phoenixCustomerId)
        {
            string sql = String.Format("select mt_SubiektId from fnx_KontrahentSklepuSynch where mt_MultiStoreId = {0} and mt_StateId <> 3", phoenixCustomerId);
            // The "as int?" cast yields null for DBNull or for any value not boxed as int, and the
            // caller treats each of these as "customer does not exist locally".
            return GetScalarValueFromLocalDBSql(sql) as int?;
        }

        /// <summary>
        /// Flags the local customer in kh__Kontrahent, then points its mapping row at the cloud id
        /// and stamps mt_LastSynchDate. Both updates share one connection and run one after the
        /// other; if no mapping row exists for localCustomerId the second update changes nothing.
        /// Errors are logged and not rethrown, so the caller carries on either way.
        /// </summary>
        protected void MarkLocalCustomerAsExistingOnCloud(int localCustomerId, int phoenixCustomerId)
        {
            try
            {
                using (var con = new SqlConnection(_connectionString))
                {
                    using (SqlCommand cmd = new SqlCommand())
                    {
                        con.Open();
                        cmd.Connection = con;
                        cmd.CommandText = String.Format("update kh__Kontrahent set kh_KlientSklepuInternetowego = 1 where kh_Id = {0}", localCustomerId);
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = String.Format("update fnx_KontrahentSklepuSynch set mt_MultiStoreId = {0}, mt_LastSynchDate = GetDate() where mt_SubiektId = {1}", phoenixCustomerId, localCustomerId);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }
        }

        /// <summary>
        /// Returns the local customer id for the order's customer, creating the customer when no
        /// mapping exists. Every branch that inserts through Sfera ends with ReloadCustomers.
        /// Exceptions from the add and update helpers propagate, because those helpers rethrow
        /// after logging.
        /// </summary>
        public int ProcessCustomerFromCloud(OrderDtoAPI order, SferaAccess sferaAccess, string customerSymbolPrefix, ClientTypeForNotRegisteredUserAPI clientType)
        {
            // The order must really be an OrderDtoAPI_V3; otherwise orderApi3 is null and the next
            // line throws when it reads CustomerId.
            var orderApi3 = order as OrderDtoAPI_V3;
            Log.Info(String.Format("    Przetwarzanie kontrahenta (id chmurowy: {0})", orderApi3.CustomerId));
            var localCustomerId = GetLocalCustomerId(orderApi3.CustomerId);
            if (localCustomerId.HasValue)
            {
                Log.Info(String.Format("    Kontrahent istnieje (id lokalny: {0})", localCustomerId.Value));


                // An existing customer's data is overwritten from the order only when
                // IsInsertNavireo returns false; either way its local id is returned unchanged.
                if (!Zenrilio.WelnoTec.InterfacesImpl.SyncBaseLocalDB.IsInsertNavireo())
                {
                    UpdateLocalCustomerData(order, localCustomerId.Value, sferaAccess);
                }

                return localCustomerId.Value;
            }
            else
            {
                Log.Info(String.Format("    Kontrahent lokalny nie istnieje (id chmurowy: {0})", orderApi3.CustomerId));
                // Registered shop users, and guests when the setting asks for regular customers,
                // get a full customer with a generated symbol and a mapping row. Other guests
                // become one-time customers with no mapping, so a later order from the same guest
                // is looked up again and creates another one.
                if (orderApi3.IsUserRegistered || clientType == ClientTypeForNotRegisteredUserAPI.RegularCustomer)
                {
                    // The symbol is generated before the add; if Sfera or its customer list is
                    // missing, the add returns -1 and that -1 is passed on to the marking step and
                    // returned.
                    var newCustomerId = AddLocalRegularCustomer(order, GenerateKhSymbol(customerSymbolPrefix), sferaAccess);
                    MarkLocalCustomerAsExistingOnCloud(newCustomerId, orderApi3.CustomerId);
                    sferaAccess.ReloadCustomers();
                    return newCustomerId;
                }
                else
                {
                    var newCustomerId = AddLocalOneTimeCustomer(order, sferaAccess);
                    sferaAccess.ReloadCustomers();
                    return newCustomerId;
                }
            }
        }

        /// <summary>
        /// Order matters: the symbol and order data are set, Zapisz stores the record and assigns
        /// its id, and only then can the side tables be given that id. Returns -1 without touching
        /// anything when Sfera or its customer list is unavailable.
        /// </summary>
        private int AddLocalRegularCustomer(OrderDtoAPI order, string newCustomerSymbol, SferaAccess sferaAccess)
        {
            int newCustomerId = -1;
            if (sferaAccess.GetSfera() != null && sferaAccess.GetCustomers() != null)
            {
                Kontrahent kh = null;
                try
                {
                    Log.Info("    Dodawanie kontrahenta " + newCustomerSymbol);
                    //DodajKontrahenta Tworzy nowy, pusty obiekt kontrahenta w pamięci operacyjnej komputera, nie zapisując go do bazy danych.
                    kh = sferaAccess.GetCustomers().DodajKontrahenta();
                    kh.Symbol = newCustomerSymbol;
                    // Besides filling fields, TransferData replaces the phone list and may already
                    // insert fnx_Newsletter rows, written with customer id 0 because nothing is
                    // saved yet.
                    TransferData(order, kh);
                    kh.PowielNIPBezUI = true;
                    kh.PowielPESELBezUI = true;
                    //Metoda Zapisz dla obiektu Kontrahent trwale zapisuje wszelkie zmiany dokonane w obiekcie Kontrahent w bazie danych
                    kh.Zapisz();
                    // Identyfikator is read only after Zapisz, since before that the object has no
                    // database id.
                    newCustomerId = (int)kh.Identyfikator;
                    // TransferData wrote the newsletter tracking rows before the save, while the
                    // customer had no id (0); they are linked to it now.
                    var trackingIds = (order.ShippingData as OrderShippingDataDtoAPI_V2)?.NewsletterTrackingZenrilioIds;
                    // Runs under the same condition TransferData used for its inserts: V2 shipping
                    // data and a non-empty email. Example: tracking ids 17 and 18 with new id 5021
                    // turn both placeholder rows from 0 into 5021. If those inserts failed
                    // earlier, these updates simply match no rows.
                    if (trackingIds != null && !String.IsNullOrEmpty(order.ShippingData.Email))
                    {
                        using (var cl = new SqlConnection(_connectionString))
                        {
                            cl.Open();
                            foreach (var trackingId in trackingIds)
                            {
                                // The filter on id 0 and direction 0 picks out only the
                                // placeholder rows, so tracking rows already tied to another
                                // customer are left alone.
                                SqlCommand cmd = new SqlCommand("UPDATE fnx_Newsletter SET mt_SubiektId = @SubiektId WHERE mt_SubiektId = 0 AND mt_ZenrilioId = @ZenrilioId AND mt_Direction = 0", cl);
                                cmd.Parameters.AddWithValue("@SubiektId", newCustomerId);
                                cmd.Parameters.AddWithValue("@ZenrilioId", trackingId);
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    // A cloud user id, when present, is also recorded in fnx_KlientSynch.
                    // GenerateKhSymbol counts these rows, so each insert moves the starting point
                    // of the next generated symbol.
                    if (order.UserId.HasValue)
                    {
                        using (var cl = new SqlConnection(_connectionString))
                        {
                            cl.Open();
                            SqlCommand cmd = new SqlCommand("INSERT INTO [dbo].[fnx_KlientSynch] ([mt_SubiektId], [mt_MultiStoreId]) VALUES (@SubiektId, @MultistoreId)", cl);
                            cmd.Parameters.AddWithValue("@SubiektId", newCustomerId);
                            cmd.Parameters.AddWithValue("@MultistoreId", order.UserId.Value);
                            cmd.ExecuteNonQuery();
                        }
                    }

                    Log.Info("    Kontrahent " + kh.Symbol + " został dodany");
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, true);
                    // Any failure, including one in the side-table SQL after Zapisz, is rethrown,
                    // even though the customer itself may already be stored.
                    throw;
                }
                finally
                {
                    // Zamknij runs on success and on failure alike, as soon as the Sfera object
                    // was created.
                    if (kh != null)
                    {
                        kh.Zamknij();
                    }
                }
            }

            return newCustomerId;
        }


        /// <summary>
        /// Same flow as AddLocalRegularCustomer, but with no symbol, mapping row, newsletter link
        /// or fnx_KlientSynch row; returns -1 when Sfera or its customer list is unavailable.
        /// </summary>
        private int AddLocalOneTimeCustomer(OrderDtoAPI order, SferaAccess sferaAccess)
        {
            int newCustomerId = -1;
            if (sferaAccess.GetSfera() != null && sferaAccess.GetCustomers() != null)
            {
                KontrahentJednorazowy kh = null;
                try
                {
                    Log.Info("    Dodawanie kontrahenta jednorazowego");
                    //DodajKontrahentaJednorazowego Tworzy nowy, pusty obiekt kontrahenta jednorazowego w pamięci operacyjnej komputera, nie zapisując go do bazy danych.
                    kh = sferaAccess.GetCustomers().DodajKontrahentaJednorazowego();
                    TransferDataOneTime(order, kh);
                    kh.PowielNIPBezUI = true;
                    kh.PowielPESELBezUI = true;
                    //Metoda Zapisz dla obiektu Kontrahent trwale zapisuje wszelkie zmiany dokonane w obiekcie Kontrahent w bazie danych
                    kh.Zapisz();
                    newCustomerId = (int)kh.Identyfikator;
                    Log.Info("    Kontrahent jednorazowy został dodany");
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, true);
                    throw;
                }
                finally
                {
                    if (kh != null)
                    {
                        kh.Zamknij();
                    }
                }
            }

            return newCustomerId;
        }

        /// <summary>
        /// Loads the existing customer by local id and rewrites it from the order through
        /// TransferData. That call also replaces all its phones and appends fnx_Newsletter rows
        /// under the existing id. Does nothing when Sfera or its customer list is unavailable.
        /// </summary>
        private void UpdateLocalCustomerData(OrderDtoAPI order, int localCustomerId, SferaAccess sferaAccess)
        {
            if (sferaAccess.GetSfera() != null && sferaAccess.GetCustomers() != null)
            {
                Kontrahent kh = null;
                try
                {
                    // The loaded object is cast to Kontrahent; an id that is not a regular
                    // customer fails here and is logged and rethrown.
                    kh = (Kontrahent)sferaAccess.GetCustomers().Wczytaj(localCustomerId);
                    Log.Info(String.Format("    Aktualizowanie kontrahenta (symbol: {0}, id lokalny: {1})", kh.Symbol, localCustomerId));
                    TransferData(order, kh);
                    kh.PowielNIPBezUI = true;
                    kh.PowielPESELBezUI = true;
                    kh.Zapisz();
                    Log.Info(String.Format("    Kontrahent (symbol: {0}, id lokalny: {1}) został zaktualizowany", kh.Symbol, localCustomerId));
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, true);
                    throw;
                }
                finally
                {
                    if (kh != null)
                    {
                        kh.Zamknij();
                    }
                }
            }

        }

        /// <summary>
        /// Fills a regular customer from the order. Invoice data, when present, decides the name
        /// and the main address, while the delivery address always comes from shipping data.
        /// ShippingData and its Address must be non-null, and so must InvoiceData.Address whenever
        /// InvoiceData is set.
        /// </summary>
        private void TransferData(OrderDtoAPI order, Kontrahent kh)
        {
            bool isInvioceDataNull = order.InvoiceData == null;

            if (!isInvioceDataNull)
            {
                // A company sets only Nazwa and NazwaPelna and a person only the personal name
                // fields, so on update the fields of the other kind keep their earlier values.
                if (order.InvoiceData.InvoiceUserType == InvoiceUserTypeEnum.Company)
                {
                    kh.Osoba = false;
                    kh.Nazwa = order.InvoiceData.CompanyName;
                    kh.NazwaPelna = order.InvoiceData.CompanyName;
                }
                else
                {
                    kh.Osoba = true;
                    kh.OsobaNazwisko = order.InvoiceData.LastName;
                    kh.OsobaImie = order.InvoiceData.Name;
                    kh.NazwaPelna = order.InvoiceData.LastName + " " + order.InvoiceData.Name;
                }
            }
            else
            {
                kh.Osoba = true;
                kh.OsobaImie = order.ShippingData.Name;
                kh.OsobaNazwisko = order.ShippingData.LastName;
                kh.NazwaPelna = order.ShippingData.LastName + " " + order.ShippingData.Name;
            }

            // The main address follows the same source as the name: with invoice data it comes
            // from the invoice address, without it from the shipping address.
            kh.Ulica = isInvioceDataNull ? order.ShippingData.Address.Street : order.InvoiceData.Address.Street;
            kh.NrDomu = isInvioceDataNull ? order.ShippingData.Address.StreetNumber : order.InvoiceData.Address.StreetNumber;
            kh.NrLokalu = isInvioceDataNull ? order.ShippingData.Address.LocalNumber : order.InvoiceData.Address.LocalNumber;
            kh.Miejscowosc = isInvioceDataNull ? order.ShippingData.Address.City : order.InvoiceData.Address.City;
            kh.KodPocztowy = isInvioceDataNull ? order.ShippingData.Address.PostCode : order.InvoiceData.Address.PostCode;
            kh.Wojewodztwo = null;
            kh.Panstwo = ZenleZa.SlownikEnum.gtaBrak;

            kh.AdresDostawy = true;
            // The delivery name is "Name LastName", while NazwaPelna above is "LastName Name"; for
            // Anna Nowak that gives "Anna Nowak" here and "Nowak Anna" as the full name.
            kh.AdrDostNazwa = order.ShippingData.Name + " " + order.ShippingData.LastName;
            kh.AdrDostUlica = order.ShippingData.Address.Street;
            kh.AdrDostNrDomu = order.ShippingData.Address.StreetNumber;
            kh.AdrDostNrLokalu = order.ShippingData.Address.LocalNumber;
            kh.AdrDostMiejscowosc = order.ShippingData.Address.City;
            kh.AdrDostKodPocztowy = order.ShippingData.Address.PostCode;
            kh.AdrDostWojewodztwo = null;
            kh.AdrDostPanstwo = ZenleZa.SlownikEnum.gtaBrak;

            TransferPhoneNumbers(order, kh.Telefony);

            // Without invoice data the NIP is cleared to an empty string rather than left as it
            // was.
            kh.NIP = !isInvioceDataNull ? order.InvoiceData.Nip : "";

            kh.Uwagi = "Kontrahent sklepu internetowego";
            // The recipient type and the fixed note are written on every update, replacing whatever was set
            // locally.
            kh.Typ = KontrahentTypEnum.gtaKontrahentTypOdbiorca;
            kh.CrmZgodaOsobowe = true;

            var customerEmail = order.ShippingData.Email;

            if (!String.IsNullOrEmpty(customerEmail))
            {
                // The email is cut to its first 100 characters, so a 130-character address is
                // stored as its first 100.
                if (customerEmail.Length > 100)
                {
                    customerEmail = customerEmail.Substring(0, 100);
                }

                // An empty order email skips this whole block, so on update the previous email and
                // newsletter consent stay as they were.
                kh.Email = customerEmail;     
                var shipingDataApiV2 = order.ShippingData as OrderShippingDataDtoAPI_V2;
                // Consent and tracking rows are handled only when the shipping data is the V2
                // type; older shapes leave both untouched.
                if (shipingDataApiV2 != null)
                {
                    kh.ZgodaNewsletterTorrorex = shipingDataApiV2.EmailIsSubscribedInNewsletter;
                    try
                    {
                        using (var cl = new SqlConnection(_connectionString))
                        {
                            cl.Open();
                            // If NewsletterTrackingZenrilioIds is null the foreach throws; that
                            // exception is caught below like any insert error.
                            foreach (var ZenrilioId in shipingDataApiV2.NewsletterTrackingZenrilioIds)
                            {
                                SqlCommand cmd = new SqlCommand("INSERT INTO fnx_Newsletter VALUES (@SubiektId, @ZenrilioId, @Direction, @Email, @DoSubscribe)", cl);
                                // For a new customer this runs before Zapisz, while kh.Identyfikator
                                // is still 0; AddLocalRegularCustomer links the row after the save.
                                cmd.Parameters.AddWithValue("@SubiektId", kh.Identyfikator);
                                cmd.Parameters.AddWithValue("@ZenrilioId", ZenrilioId);
                                cmd.Parameters.AddWithValue("@Direction", 0); // 1- przyszła aktualizacja od sklepu, 0- przyszła od innych modułów i zaktualizowała dane w Subiekcie
                                cmd.Parameters.AddWithValue("@Email", kh.Email);
                                cmd.Parameters.AddWithValue("@DoSubscribe", shipingDataApiV2.EmailIsSubscribedInNewsletter);  
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures here are logged at info level and swallowed, so the customer is
                        // still saved even when the tracking rows are missing.
                        Log.LogExceptionAsInfo(ex, true);
                    }
                }
            }
        }

        /// <summary>
        /// One-time counterpart of TransferData: it sets the same name, main address, phones, NIP
        /// and truncated email. It has no person flag, delivery address, type, note or newsletter
        /// handling, and its name for both companies and persons goes into Nazwa as well as
        /// NazwaPelna.
        /// </summary>
        private void TransferDataOneTime(OrderDtoAPI order, KontrahentJednorazowy kh)
        {
            bool isInvioceDataNull = order.InvoiceData == null;

            if (!isInvioceDataNull)
            {
                if (order.InvoiceData.InvoiceUserType == InvoiceUserTypeEnum.Company)
                {
                    kh.Nazwa = order.InvoiceData.CompanyName;
                    kh.NazwaPelna = order.InvoiceData.CompanyName;
                }
                else
                {
                    kh.Nazwa = order.InvoiceData.LastName + " " + order.InvoiceData.Name;
                    kh.NazwaPelna = order.InvoiceData.LastName + " " + order.InvoiceData.Name;
                }
            }
            else
            {
                kh.Nazwa = order.ShippingData.LastName + " " + order.ShippingData.Name;
                kh.NazwaPelna = order.ShippingData.LastName + " " + order.ShippingData.Name;
            }

            kh.Ulica = isInvioceDataNull ? order.ShippingData.Address.Street : order.InvoiceData.Address.Street;
            kh.NrDomu = isInvioceDataNull ? order.ShippingData.Address.StreetNumber : order.InvoiceData.Address.StreetNumber;
            kh.NrLokalu = isInvioceDataNull ? order.ShippingData.Address.LocalNumber : order.InvoiceData.Address.LocalNumber;
            kh.Miejscowosc = isInvioceDataNull ? order.ShippingData.Address.City : order.InvoiceData.Address.City;
            kh.KodPocztowy = isInvioceDataNull ? order.ShippingData.Address.PostCode : order.InvoiceData.Address.PostCode;
            kh.Wojewodztwo = null;
            kh.Panstwo = SlownikEnum.gtaBrak;

            TransferPhoneNumbers(order, kh.Telefony);

            if (!isInvioceDataNull)
            {
                kh.NIP = order.InvoiceData.Nip;
            }
            else
            {
                kh.NIP = "";
            }

            var customerEmail = order.ShippingData.Email;

            if (!String.IsNullOrEmpty(customerEmail))
            {
                if (customerEmail.Length > 100)
                {
                    customerEmail = customerEmail.Substring(0, 100);
                }

                kh.Email = customerEmail;
            }
        }

        /// <summary>
        /// Replaces the customer's phone list with at most two numbers taken from the order. The
        /// whole body sits in a try with an empty catch, so any error leaves the list as far as it
        /// got and the caller still saves the customer.
        /// </summary>
        private void TransferPhoneNumbers(OrderDtoAPI order, KhTelefony phones)
        {
            try
            {
                // Counting down from Liczba to 1 always removes the highest remaining index, so
                // the indices still to be read stay valid if the collection renumbers after a
                // removal.
                for (int i = phones.Liczba; i > 0; i--)
                {
                    KhTelefon khp = (KhTelefon)phones.Wczytaj(i);
                    khp.Usun();
                }

                // An invoice phone, when present, becomes the main number and the shipping phone
                // the second candidate. When the invoice phone is empty or there is no invoice
                // data, the shipping phone is the main number and there is no second one.
                string phoneFromInvoice = "";
                string phoneFromDelivery = "";
                if (order.InvoiceData != null)
                {
                    phoneFromInvoice = order.InvoiceData.PhoneNumber;

                    if (!String.IsNullOrEmpty(phoneFromInvoice))
                    {
                        phoneFromDelivery = order.ShippingData.PhoneNumber;
                    }
                    else
                    {
                        phoneFromInvoice = order.ShippingData.PhoneNumber;
                    }
                }
                else
                {
                    phoneFromInvoice = order.ShippingData.PhoneNumber;
                }

                if (!String.IsNullOrEmpty(phoneFromInvoice))
                {
                    KhTelefon khp = (KhTelefon)phones.Dodaj("");
                    khp.Nazwa = "";
                    khp.Numer = phoneFromInvoice;
                    khp.Rodzaj = false;
                    khp.Typ = TelefonTypEnum.gtaTelefonTypSluzbowy;
                    khp.Podstawowy = true;                   

                    // The second number is added only when it is non-empty and not exactly equal
                    // to the main one. Invoice 500100200 with shipping 600300400 gives two
                    // entries, while two identical numbers give one.
                    if (!String.IsNullOrEmpty(phoneFromDelivery) && !phoneFromDelivery.Equals(phoneFromInvoice))
                    {
                        khp = (KhTelefon)phones.Dodaj("");
                        khp.Nazwa = "Tel. do wysyłki z torrorex";
                        khp.Numer = phoneFromDelivery;
                        khp.Rodzaj = false;
                        khp.Typ = TelefonTypEnum.gtaTelefonTypSluzbowy;
                        khp.Podstawowy = false;
                    }
                }
            }
            catch {}   
        }

        /// <summary>
        /// Builds prefix plus number. It starts one past the count of customers joined to
        /// fnx_KlientSynch and moves up until kh__Kontrahent has no symbol matching the candidate.
        /// </summary>
        private string GenerateKhSymbol(string normalPrefix)
        {
            try
            {
                using (var con = new SqlConnection(_connectionString))
                {
                    con.Open();
                    SqlCommand cmd = new SqlCommand("SELECT COUNT (kh_Id) FROM [dbo].[fnx_KlientSynch] INNER JOIN kh__Kontrahent ON mt_SubiektId = kh_Id", con);
                    // Example: prefix "WWW" with 120 linked customers gives a first candidate of
                    // "WWW121", then "WWW122" if that one is taken.
                    var startId = ((int)cmd.ExecuteScalar()) + 1;
                    int iterCount = 1;

                    while (true)
                    {
                        cmd = new SqlCommand("SELECT COUNT (kh_Id) FROM [dbo].[kh__Kontrahent] WHERE kh_Symbol LIKE @Symbol", con);
                        cmd.Parameters.AddWithValue("@Symbol", normalPrefix + startId);
                        // The candidate goes to LIKE, so % or _ in the prefix act as wildcards. At
                        // the 50,001st probe the loop stops and returns that candidate whether or
                        // not it is free.
                        if (((int)cmd.ExecuteScalar()) == 0 || iterCount > 50000)
                        {
                            break;
                        }

                        startId++;
                        iterCount++;
                    }

                    return normalPrefix + startId.ToString();
                }

            } catch {}

            // Any exception above, such as a failed connection, falls through to a random suffix
            // from 1 to 999, for example "WWW457", which is not checked against existing symbols.
            Random rnd = new Random();
            int id = rnd.Next(1, 1000);
            return normalPrefix + id.ToString();
        }

        /// <summary>
        /// Sets the newsletter consent of an existing customer through Sfera, saves it, and then
        /// appends a direction-0 tracking row. The row is written through the connectionString
        /// argument rather than the shared field. If the insert fails after Zapisz, the consent
        /// change stays saved while the exception is logged and rethrown. Does nothing when Sfera
        /// or its customer list is unavailable.
        /// </summary>
        public void MarkKhNewsletter(SferaAccess sferaAccess, int kh_Id, int? zenrilio_Id, bool newsletterToSet, string email, string connectionString)
        {
            if (sferaAccess.GetSfera() != null && sferaAccess.GetCustomers() != null)
            {
                Kontrahent kh = null;
                try
                {
                    kh = (Kontrahent)sferaAccess.GetCustomers().Wczytaj(kh_Id);
                    Log.Info("    Newsletter kontrahenta " + kh.Symbol);
                    kh.PowielNIPBezUI = true;
                    kh.PowielPESELBezUI = true;
                    kh.ZgodaNewsletterTorrorex = newsletterToSet;
                    kh.Zapisz();
                    Log.Info("    Kontrahent " + kh.Symbol + " został zaktualizowany");

                    using (var cl = new SqlConnection(connectionString))
                    {
                        cl.Open();
                        SqlCommand cmd = new SqlCommand("INSERT INTO fnx_Newsletter VALUES (@SubiektId, @ZenrilioId, @Direction, @Email, @DoSubscribe)", cl);
                        cmd.Parameters.AddWithValue("@SubiektId", kh_Id);
                        // A null zenrilio_Id is stored as NULL.
                        cmd.Parameters.AddWithValue("@ZenrilioId", (object)zenrilio_Id ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@Direction", 0); // 1- przyszła aktualizacja od sklepu, 0- przyszła od innych modułów i zaktualizowała dane w Subiekcie
                        cmd.Parameters.AddWithValue("@Email", email);
                        cmd.Parameters.AddWithValue("@DoSubscribe", newsletterToSet);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, true);
                    throw;
                }
                finally
                {
                    if (kh != null)
                    {
                        kh.Zamknij();
                    }
                }
            }
        }

        /// <summary>
        /// Normalises text for comparison: null becomes empty, splitting on a null separator array
        /// removes all whitespace, and the result is lowercased before letter replacement, so "Ul.
        /// Nowa 5" becomes "ul.nowa5".
        /// </summary>
        private static string PrepareString(string input)
        {
            input = input ?? "";
            input = string.Join("", input.Split((string[])null, StringSplitOptions.RemoveEmptyEntries)); // remove white spaces
            input = Utils.StringUtils.ZamienPolskieZnaki(input.ToLower()); // convert to lower case + remove polish letters
            return input;
        }

        /// <summary>
        /// Two values count as similar when either the Dice score reaches the similarity threshold
        /// or the edit distance is within the distance threshold. Because these are alternatives, a
        /// distance threshold of 5 accepts any two strings of up to five characters each. The
        /// second argument is dynamic so database values read through Simple.Data can be passed
        /// directly.
        /// </summary>
        private static bool AreSimilar(string first, dynamic second, double similarity, int distance)
        {
            first = PrepareString(first);
            second = PrepareString(second);

            double percentageValue = Utils.StringUtils.DiceCoefficient(first, second);
            int distanceValue = Utils.StringUtils.DamerauLevenshteinDistance(first, second);
            return (percentageValue >= similarity || distanceValue <= distance) ? true : false;
        }

        /// <summary>
        /// Reports whether the customer's address row of type 1 matches the invoice data closely
        /// enough. A missing row, null invoice data or address, or any exception (logged) gives
        /// false.
        /// </summary>
        public static bool IsKhTheSameAsInvoiceData(int khId, OrderInvoiceDataDtoAPI invoiceData, string connectionString)
        {
            bool result = false;
            try
            {
                var db = Database.OpenConnection(connectionString);
                // Simple.Data builds the query from dynamic member names, so table and column
                // names are only checked when the query runs.
                dynamic query =
                    db.adr__Ewid.FindAll(db.adr__Ewid.adr_IdObiektu == khId && db.adr__Ewid.adr_TypAdresu == 1)
                    .FirstOrDefault();

                if (query != null && invoiceData != null && invoiceData.Address != null)
                {
                    // Every part must match. The name may match either the short or the full
                    // stored name, and it is always read from CompanyName. House and flat numbers
                    // allow an edit distance of 2, so "12a" matches "12", while the post code must
                    // be identical after normalisation, so "00-950" and "00950" differ.
                    result =
                        (AreSimilar(invoiceData.CompanyName, query.adr_Nazwa, 0.6, 5) ||
                         AreSimilar(invoiceData.CompanyName, query.adr_NazwaPelna, 0.6, 5)) &&
                        AreSimilar(invoiceData.Address.Street, query.adr_Ulica, 0.7, 4) &&
                        AreSimilar(invoiceData.Address.StreetNumber, query.adr_NrDomu, 1, 2) &&
                        AreSimilar(invoiceData.Address.LocalNumber, query.adr_NrLokalu, 1, 2) &&
                        AreSimilar(invoiceData.Address.PostCode, query.adr_Kod, 1, 0) &&
                        AreSimilar(invoiceData.Address.City, query.adr_Miejscowosc, 0.7, 4);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }
            return result;
        }
        
        /// <summary>
        /// Declared after the members that use it, but as a static field it is initialised before
        /// any of them can run.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(KhGenerator)); 
    }
}
