/*
 * Turns an exception into one log4net error entry. Both LogException overloads lead to the same
 * null checks and the same builder: the short form is only the quoted message, the extended form
 * adds the full type name, the stack trace, the fusion log of file load failures and then the
 * chain of inner exceptions.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using log4net;

namespace Zenrilio.Core.Infrastructure.ExtensionMethods
{
    /// <summary>
    /// Zapis wyjątków w logach.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Zapisuje w logach błąd który nastąpił.
        /// </summary>
        /// <param name="extendedLogging">Jeżeli true, do logów zostaną dodane typ wyjątku, stos wywołań, log fuzji i błąd wewnętrzny.</param>
        public static void LogException(this ILog log, Exception ex, bool extendedLogging)
        {
            // The exception is checked before the log, so when both are null the thrown
            // ArgumentNullException names ex.
            if (ex == null)
                throw new ArgumentNullException("ex");
            if (log == null)
                throw new ArgumentNullException("log");

            log.Error(ToDescriptiveString(ex, extendedLogging));
        }

        public static void LogException(this Exception ex, ILog log, bool extendedLogging)
        {
            LogException(log, ex, extendedLogging);
        }

        private static string ToDescriptiveString(Exception ex, bool extendedLogging)
        {
            var builder = new StringBuilder("Wystąpił błąd '").Append(ex.Message).Append("'");
            if (!extendedLogging)
            {
                return builder.ToString();
            }

            builder.AppendFormat(CultureInfo.InvariantCulture, " typu '{0}'", ex.GetType().FullName);
            if (!String.IsNullOrEmpty(ex.StackTrace))
            {
                builder.AppendLine();
                builder.AppendLine(ex.StackTrace);
            }

            // Only these two exception types carry a FusionLog, so any other type yields null and
            // the section is skipped.
            var fusionLog = ex is FileNotFoundException ? ((FileNotFoundException)ex).FusionLog
                : ex is FileLoadException ? ((FileLoadException)ex).FusionLog : null;
            if (!String.IsNullOrEmpty(fusionLog))
            {
                builder.AppendLine("Log fuzji:").AppendLine(fusionLog);
            }

            if (ex.InnerException != null)
            {
                // Recursion follows InnerException one level at a time; an exception with two
                // nested inner ones gets two headers, each followed by that exception's message,
                // type and stack.
                builder.AppendLine("Błąd wewnętrzny:").AppendLine(ToDescriptiveString(ex.InnerException, true));
            }
            return builder.ToString();
        }
    }
}
