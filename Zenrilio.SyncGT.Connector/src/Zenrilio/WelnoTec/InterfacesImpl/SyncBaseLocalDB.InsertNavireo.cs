/*
 * Decides a yes/no shop mode, first from a per-user registry value and, only when that is missing
 * or -1, from the connected database. The database path reads the extended property inspdmQuattro
 * and, only when it is "true", compares tax numbers from two tables against a fixed value. Depends
 * on static _serviceArgs being set beforehand.
 */
using System;
using System.Data.SqlClient;
using log4net;
using Zenrilio.ConnectorAPI;
using Zenrilio.ConnectorAPI.DTO;
using Simple.Data;
using Zenrilio.ConnectorAPI.Interfaces;
using Microsoft.Win32;
using Zenrilio.WelnoTec.ExtensionMethods;

namespace Zenrilio.WelnoTec.InterfacesImpl
{
    /// <summary>
    /// Klasa implementująca metody do wysyłki danych z bufora(MSSQL
    /// </summary>
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9
    {

        public static Boolean IsInsertNavireo()
        {
            using (var registry = Registry.CurrentUser.OpenSubKey(@"Software\InsERT\InsERT GT\Parametry\1.0\Torrorex"))
            {
                if (registry != null)
                {
                    // The default -1 stands for an absent value, so a missing entry falls through
                    // to the database checks.
                    var sklep = (int)registry.GetValue("SklepInsert", -1);
                    // Any stored value other than -1 settles the answer without touching the
                    // database: 1 gives true, and 0 or 2 gives false.
                    if (sklep != -1)
                        return sklep == 1;
                }
            }

            // Without a connection string the method goes straight to false.
            if (_serviceArgs != null && !string.IsNullOrEmpty(_serviceArgs.GetConnectionString()))
            {
                using (var connectionDatabase = new SqlConnection(_serviceArgs.GetConnectionString()))
                {
                    connectionDatabase.Open();

                    var isInsPdm = false;
                    // With all arguments NULL, fn_listextendedproperty lists properties set on the
                    // database itself.
                    using (var command = new SqlCommand(
                        "SELECT TOP 1 value FROM fn_listextendedproperty(NULL,NULL,NULL,NULL,NULL,NULL,NULL) WHERE name = 'inspdmQuattro'", connectionDatabase))
                    {
                        try
                        {
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader.HasRows)
                                {
                                    reader.Read();
                                    var value = reader[0].ToString();
                                    reader.Close();
                                    if (!String.IsNullOrEmpty(value))
                                    {
                                        // The comparison is case-sensitive, so "True" leaves the
                                        // flag false.
                                        isInsPdm = value == "true";
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only failures reading the property are logged and treated as false;
                            // errors opening the connection or in the later queries propagate to
                            // the caller.
                            ExceptionUtilities.LogException(Log, ex, true);
                        }
                    }

                    if (isInsPdm)
                    {
                        using (var command1 = new SqlCommand(
                            "SELECT pd_LicNIP FROM pd__Podmiot", connectionDatabase))
                        {
                            var nip = (String) command1.ExecuteScalar();
                            // Dashes and spaces are stripped before comparing, so "12-34 5"
                            // becomes "12345". Only the first row returned is checked.
                            if (nip != null && nip.Replace("-", "").Replace(" ", "").Trim() == "8981945134")
                                return true;

                            // Falls back to the first address record of type 8 when the first tax
                            // number does not match.
                            using (var command2 = new SqlCommand(
                                "SELECT adr_NIP FROM adr__Ewid WHERE adr_TypAdresu = 8", connectionDatabase))
                            {
                                nip = (String) command2.ExecuteScalar();
                                if (nip != null && nip.Replace("-", "").Replace(" ", "").Trim() == "8981945134")
                                    return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
