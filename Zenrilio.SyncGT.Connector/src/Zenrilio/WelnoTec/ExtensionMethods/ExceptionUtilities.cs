using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using log4net;

namespace Zenrilio.WelnoTec.ExtensionMethods
{
    /// <summary>
    /// Metody związane z konwertowaniem, transformowaniem i zapisem wyjątków na logi.
    /// </summary>
    public static class ExceptionUtilities
    {
        /// <summary>
        /// Zapisuje w logach błąd który nastąpił. Jeżeli jest to wyjątek typu <see cref="COMException"/>
        /// to jest on konwertowany przez <see cref="GTCOMErrorTranslator.TranslateCOMException"/>, w przeciwnym
        /// wypadku zostaje wypisana informacja o błędzie.
        /// </summary>
        /// <param name="log"></param>
        /// <param name="ex">Błąd do zapisania w logach.</param>
        /// <param name="extendedLogging">Jeżeli ustawiony na true, do logów zostaną dodane informacje o wyjątku (na przykład log fuzji).</param>
        public static void LogException(this ILog log, Exception ex, bool extendedLogging = true)
        {
            // The exception argument is checked before the log, so when both are null the reported
            // parameter is "ex".
            if (ex == null)
                throw new ArgumentNullException("ex");
            if (log == null)
                throw new ArgumentNullException("log");

            // COM errors take a shorter path that keeps only the translated message and stack
            // trace, without the type name, fusion log or inner exception.
            if (ex is COMException)
            {
                log.Error(TranslateCOMException(ex, extendedLogging));
            }
            else
            {
                log.Error(ToDescriptiveString(ex, extendedLogging));
            }
        }

        /// <summary>
        /// Zapisuje w logach błąd który nastąpił. Jeżeli jest to wyjątek typu <see cref="COMException"/>
        /// to jest on konwertowany przez <see cref="GTCOMErrorTranslator.TranslateCOMException"/>, w przeciwnym
        /// wypadku zostaje wypisana informacja o błędzie.
        /// Wyjątek nie jest traktowany jako błąd, zostaje obsłużony jako informacja.
        /// </summary>
        /// <param name="log"></param>
        /// <param name="ex">Błąd do zapisania w logach.</param>
        /// <param name="extendedLogging">Jeżeli ustawiony na true, do logów zostaną dodane informacje o wyjątku (na przykład log fuzji).</param>
        public static void LogExceptionAsInfo(this ILog log, Exception ex, bool extendedLogging = true)
        {
            if (ex == null)
                throw new ArgumentNullException("ex");
            if (log == null)
                throw new ArgumentNullException("log");

            if (ex is COMException)
            {
                log.Info(TranslateCOMException(ex, extendedLogging));
            }
            else
            {
                log.Info(ToDescriptiveString(ex, extendedLogging));
            }
        }

        /// <summary>
        /// Konwertuje wyjątek na opisową informację.
        /// </summary>
        /// <param name="ex"></param>
        private static string ToDescriptiveString(this Exception ex, bool extendedLogging)
        {
            if (ex == null)
                throw new ArgumentNullException("ex");

            StringBuilder builder = new StringBuilder("Wystąpił błąd '").Append(ex.Message);

            if (extendedLogging)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, "' typu '{0}'", ex.GetType().FullName);
            }

            if (extendedLogging && !String.IsNullOrEmpty(ex.StackTrace))
            {
                builder.AppendLine();
                builder.AppendLine(ex.StackTrace);
            }

            String fusionLog = null;

            // Reading FusionLog can throw when the caller lacks the needed permission, so each
            // read is wrapped and a failure just leaves the fusion log out.
            try
            {
                var fileNotFoundException = ex as FileNotFoundException;
                if (fileNotFoundException != null)
                {
                    fusionLog = fileNotFoundException.FusionLog;
                }
            }
            catch
            { }

            // FileNotFoundException and FileLoadException are sibling types, so only one of these
            // two blocks can ever assign a value.
            try
            {
                var fileLoadException = ex as FileLoadException;
                if (fileLoadException != null)
                {
                    // The null-coalescing keeps concatenation from failing if the first block ever
                    // supplied a value.
                    fusionLog = (fusionLog ?? "") + fileLoadException.FusionLog;
                }
            }
            catch
            { }

            if (extendedLogging && !String.IsNullOrEmpty(fusionLog))
            {
                builder.AppendLine("Log fuzji:").AppendLine(fusionLog);
            }

            if (extendedLogging && ex.InnerException != null)
            {
                // The inner exception is written by the reflection-based object dump, which lists
                // its public properties rather than formatting it with this method.
                String innerDesc = ObjectMethods.ToDescriptiveString(ex.InnerException);

                // That dump always starts with the "Obiekt" header, so this check passes for any
                // inner exception.
                if (!String.IsNullOrEmpty(innerDesc))
                {
                    builder.AppendLine("Błąd wewnętrzny:").AppendLine(innerDesc);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Szczegółowo wypisuje wszystkie dostępne wartości w obiekcie. Metoda działa na podstawie 
        /// refleksji, więc nie będą wypisane wartości prywatne lub nieudostępnione przez getter.
        /// </summary>
        /// <param name="log"></param>
        /// <param name="obj">Obiekt.</param>
        public static void LogObject(this ILog log, object obj)
        {
            if (log == null)
                throw new ArgumentNullException("log");

            // A null object is allowed here because an extension method can be called on null, and
            // the dump then prints "null".
            log.Info(obj.ToDescriptiveString());
        }

        private static String TranslateCOMException(this Exception ex, bool extendedLogging)
        {
            return InternalTranslateCOMException(ex, extendedLogging);
        }

        /// <summary>
        /// This is the public entry point for code that needs the translated text without writing
        /// it to a log.
        /// </summary>
        public static string ExtTranslateCOMException(Exception ex, bool extendedLogging)
        {
            return InternalTranslateCOMException(ex, extendedLogging);
        }

        private static String InternalTranslateCOMException(Exception ex, bool extendedLogging)
        {
            if (ex == null)
                throw new ArgumentNullException("ex");

            // Non-COM exceptions fall back to the generic description, so callers can pass any
            // exception type.
            if (!(ex is COMException))
                return ToDescriptiveString(ex, extendedLogging);

            var comException = (COMException)ex;

            // Tłumaczenie na bardziej zrozumiały komunikat
            String newMessage = GTCOMErrorTranslator.TranslateCOMException((UInt32)comException.ErrorCode, ex.Message);

            var builder = new StringBuilder("Wystąpił błąd '").Append(newMessage).Append("'");

            // Type, fusion log and inner exception are not appended on this path, even when
            // extended logging is on.
            if (extendedLogging && !String.IsNullOrEmpty(ex.StackTrace))
            {
                builder.AppendLine();
                builder.AppendLine(ex.StackTrace);
            }

            return builder.ToString();
        }
    }
}
