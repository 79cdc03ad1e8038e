/*
 * Manages which computer acts as the data synchroniser, reports whether conversion mode is active,
 * and writes error messages to the log4net Log. Every public member first calls
 * SecurityVerifier.VerifyAccess with _initializationPassed. CheckIfIsSyncMachine reads the stored
 * sync machine name and compares it with a marker from MachineCodeGenerator. If no name is stored
 * yet, it claims the role through SetSyncMachineName. Failures are reported through the
 * AddErrorLog overloads.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Management;
using System.Text;
using Zenrilio.ConnectorAPI.Interfaces;
using log4net;
using Simple.Data;
using Zenrilio.ConnectorAPI.DTO;
using Zenrilio.WelnoTec.MachineCode;
using Zenrilio.ConnectorAPI.Enums;
using log4net.Appender;
using Zenrilio.WelnoTec.ExtensionMethods;
using Microsoft.CSharp.RuntimeBinder;
using Zenrilio.SyncGT.Connector.Security;

namespace Zenrilio.WelnoTec.InterfacesImpl {
    public partial class SyncBaseLocalDB : ISyncBaseLocalDB_V9 {

        public void SetSyncMachineName(string machineName) {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Takes the id of the first fnx__Zenrilio row and updates only that row. An empty table
            // makes FirstOrDefault return null and the mt_Id access throw.
            var id = (int)Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx__Zenrilio.All().FirstOrDefault().mt_Id;
            // The row is fetched again by its id and changed in memory, so Update writes it back
            // with only mt_SyncMachine changed.
            var syncRecord = Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx__Zenrilio.FindBymt_Id(id);
            syncRecord.mt_SyncMachine = machineName;
            Database.OpenConnection(_serviceArgs.GetConnectionString()).fnx__Zenrilio.Update(syncRecord);
        }

        public bool CheckIfIsSyncMachine() {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var syncMachineName = GetSyncMachineName();
            var syncMarker = MachineCodeGenerator.Generate();
            // A null or empty stored name means no computer holds the sync role yet, so this one
            // stores its own marker and takes the role for later calls.
            if(string.IsNullOrEmpty(syncMachineName)) {
                Log.Warn("Brak nazwy maszyny ktora ma synchronizowac dane - nadaje nazwe tego komputera");
                try {
                    SetSyncMachineName(syncMarker);
                    syncMachineName = syncMarker;
                } catch(Exception ex) {
                    var errorMessage = "Nie mozna zapisac nowej nazwy komputera synchronizujacego dane";
                    // If the name cannot be stored, the error is logged and false is returned, so
                    // this computer is not treated as the sync machine.
                    AddErrorLog(errorMessage, null);
                    ExceptionUtilities.LogException(Log, ex, true);
                    Log.Error(errorMessage);

                    return false;
                }
            }

            // TrimEnd drops trailing spaces from the stored value, so "ABC  " still matches the
            // marker "ABC".
            if(syncMachineName.TrimEnd() != syncMarker) {
                Log.Warn("To nie jest komputer który ma synchronizować dane");
                return false;
            }

            return true;
        }

        public bool IsInConversionMode() {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            var db = Database.OpenConnection(_serviceArgs.GetConnectionString());
            // Conversion mode is on when at least one pd_KonwersjaOdlaczanie row has kb_Aktywne
            // equal to 1.
            bool bIsSetInConversionMode = db.pd_KonwersjaOdlaczanie.FindAll(db.pd_KonwersjaOdlaczanie.kb_Aktywne == 1).FirstOrDefault() != null;
            return bIsSetInConversionMode;
        }

        public void AddErrorLog(string message, Exception ex) {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // The exception is split into its message and stack trace, and both paths end in the
            // string overload. A null ex logs only the message.
            if(ex != null) {
                AddErrorLog(message, ex.Message, ex.StackTrace);
            } else {
                AddErrorLog(message, null, null);
            }
        }

        public void AddErrorLog(string message, string systemErrorMessage, string stackTrace) {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // A failure while writing the log is caught and logged, not passed to the caller.
            try {
                Log.Error(message);
                if(!string.IsNullOrEmpty(systemErrorMessage)) {
                    Log.Error(systemErrorMessage);
                }
                if(!string.IsNullOrEmpty(stackTrace)) {
                    Log.Error(stackTrace);
                }
            } catch(Exception ex) {
                ExceptionUtilities.LogException(Log, ex, true);
            }
        }

        public void Dispose() {
            SecurityVerifier.VerifyAccess(_initializationPassed);
        }

        public static string ByteArrayToString(byte[] ba) {
            SecurityVerifier.VerifyAccess(_initializationPassed);

            // Each byte becomes two lowercase hex digits, so the capacity is twice the array
            // length. For example, {0x0A, 0xFF} gives "0aff".
            var hex = new StringBuilder(ba.Length * 2);
            foreach(var b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        /// <summary>
        /// Builds a yyyy-MM-ddTHH:mm:ss.fff timestamp from zero-padded fields that do not depend on
        /// culture. For example, month 3 gives "03" and millisecond 7 gives "007".
        /// </summary>
        private string FormatDateToSql(DateTime syncTime) {
            return syncTime.Year.ToString("D4") + "-" + syncTime.Month.ToString("D2") + "-" + syncTime.Day.ToString("D2") + "T" + syncTime.Hour.ToString("D2") + ":" + syncTime.Minute.ToString("D2") + ":" + syncTime.Second.ToString("D2") + "." + syncTime.Millisecond.ToString("D3");
        }
    }
}
