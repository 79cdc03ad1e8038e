/*
 * Records newsletter subscribe and unsubscribe requests. Both public methods call ProcessEmails
 * and pass a flag that is true for subscribing. For each address, ProcessEmails inserts one row
 * into fnx_Newsletter over a shared SqlConnection. It then finds the kh__Kontrahent rows whose
 * kh_Email equals that address and calls KhGenerator.MarkKhNewsletter for each of them within a
 * single SferaAccess.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using Simple.Data;

using Zenrilio.ConnectorAPI.Interfaces;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.WelnoTec.ExtensionMethods;
using Zenrilio.SyncGT.Connector.Security;
using Zenrilio.SyncGT.Connector.Clients;
using Torrorex.WelnoTec.Sfera;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    public partial class SyncBaseLocalConnector : ISyncBaseLocalConnector_V2
    {
        public void ProcessSubscribedNewsletterEmails(IList<TrackingNewsletterDtoAPI> subscribedEmails)
        {
            ProcessEmails(subscribedEmails, true);
        }

        public void ProcessUnsubscribedNewsletterEmails(IList<TrackingNewsletterDtoAPI> unsubscribedEmails)
        {
            ProcessEmails(unsubscribedEmails, false);
        }

        private void ProcessEmails(IList<TrackingNewsletterDtoAPI> subscribedEmails, bool subscribeAction)
        {
            // Requires an earlier Initialize, because _serviceArgs is read right after this check.
            Zenrilio.SyncGT.Connector.Security.SecurityVerifier.VerifyAccess(_initializationPassed);

            var khGenerator = new KhGenerator(_serviceArgs.GetConnectionString());

            // With an empty list, no SQL connection is opened and nothing happens.
            if (subscribedEmails.Count > 0)
            {
                using (var sqlcon = new SqlConnection(_serviceArgs.GetConnectionString()))
                {
                    sqlcon.Open();

                    foreach (var emailDto in subscribedEmails)
                    {
                        // Addresses that are null or empty get no fnx_Newsletter row and no client
                        // marking.
                        if (String.IsNullOrEmpty(emailDto.Email))
                            continue; //--|

                        // Failures are logged per address (per client by MarkKhNewsletter), so
                        // one bad record does not stop the batch; nothing is reported back.
                        try
                        {
                            // VALUES is positional with no column list, so the table's columns
                            // must be in the same order as these five parameters.
                            var sqlcmd = new SqlCommand("INSERT INTO fnx_Newsletter VALUES (@SubiektId, @ZenrilioId, @Direction, @Email, @DoSubscribe)", sqlcon);
                            sqlcmd.Parameters.AddWithValue("@SubiektId", 0);
                            sqlcmd.Parameters.AddWithValue("@ZenrilioId", emailDto.ZenrilioId);
                            sqlcmd.Parameters.AddWithValue("@Direction", 0);
                            sqlcmd.Parameters.AddWithValue("@Email", emailDto.Email);
                            sqlcmd.Parameters.AddWithValue("@DoSubscribe", subscribeAction);
                            sqlcmd.ExecuteNonQuery();

                            // This Simple.Data connection is separate from sqlcon and is not part
                            // of any transaction. The insert above therefore stays in place even
                            // if the client lookup or marking fails.
                            var db = Simple.Data.Database.OpenConnection(_serviceArgs.GetConnectionString());
                            // The match is on exact equality. An address shared by three clients
                            // yields three rows, and each of them is marked.
                            var khsWithMail = db.kh__Kontrahent.FindAll(db.kh__Kontrahent.kh_Email == emailDto.Email);

                            using (var sferaAccess = new SferaAccess(_serviceArgs))
                            {
                                foreach (var khWithMail in khsWithMail)
                                {
                                    // An exception from one client is swallowed here, so the other
                                    // clients with the same address are still processed.
                                    try
                                    {
                                        khGenerator.MarkKhNewsletter(sferaAccess, khWithMail.kh_Id, emailDto.ZenrilioId, subscribeAction, 
                                                                        emailDto.Email, _serviceArgs.GetConnectionString());
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionUtilities.LogException(Log, ex, true);
                        }
                    }
                }
            }
        }
    }
}
