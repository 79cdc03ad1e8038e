/*
 * Converts exceptions into XML elements and walks inner-exception chains. ToXElement recurses
 * through InnerException, and through the flattened list for AggregateException. Each node gets
 * type, local time, message, target method, help link and stack trace. The top node is named
 * Exception and every nested node InnerException. MostInnerException and FindSqlException follow
 * only the single InnerException link at each step.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Xml.Linq;

namespace ZenleZa.Quaralix.ExternalLauncher.Tools
{
    public static class ExceptionExtensions
    {
        private const string XML_LOG = "Entry";

        private const string XML_EXCEPTION = "Exception";
        private const string XML_EXCEPTION_TIME = "Time";
        private const string XML_EXCEPTION_DESCRIPTION = "Description";
        private const string XML_EXCEPTION_TYPE = "Type";
        private const string XML_EXCEPTION_METHOD = "Method";
        private const string XML_EXCEPTION_HELPLINK = "HelpLink";
        private const string XML_EXCEPTION_TRACE = "StackTrace";
        private const string XML_EXCEPTION_INNEREXCEPTION = "InnerException";
        private const string XML_EXCEPTION_INNEREXCEPTIONS = "InnerExceptions";

        /// <summary>
        /// Returns the last exception in the InnerException chain, or the argument itself when it
        /// has no inner exception; null input throws.
        /// </summary>
        public static Exception MostInnerException(this Exception exception)
        {
            if (exception == null)
                throw new ArgumentNullException(nameof(exception));

            while(exception.InnerException != null)
                exception = exception.InnerException;

            return exception;
        }

        /// <summary>
        /// Converts exception into <see cref="System.Xml.Linq.XElement"/>
        /// </summary>
        /// <param name="exception">Exception from TryCatch block</param>
        /// <returns>XML structure containing: type, time, descritpion, method, help link, stack trace</returns>
        public static XElement ToXElement(this Exception exception, bool isInnerException = false)
        {
            // An AggregateException is flattened so nested aggregates are unwrapped and all their
            // leaves appear as siblings under one InnerExceptions element.
            var asAggregate = exception as AggregateException;
            if (asAggregate != null)
            {
                var flattenedException = asAggregate.Flatten();
                var element = MakeSingleExceptionElement(asAggregate, isInnerException);
                var innerExceptions = new XElement(XML_EXCEPTION_INNEREXCEPTIONS);
                foreach (Exception innerException in flattenedException.InnerExceptions)
                    innerExceptions.Add(ToXElement(innerException, true));
                element.Add(innerExceptions);
                return element;
            }
            else
            {
                // A non-aggregate exception nests at most one InnerException element, which
                // recursively holds its own chain; a null exception throws NullReferenceException
                // here.
                var element = MakeSingleExceptionElement(exception, isInnerException);
                if (exception.InnerException != null)
                    element.Add(ToXElement(exception.InnerException, true));
                return element;
            }
        }

        private static XElement MakeSingleExceptionElement(Exception exception, bool isInnerException)
        {
            // Time is the local time when the XML is built, not when the exception was thrown.
            // Null members such as HelpLink or a missing TargetSite produce empty elements.
            return new XElement(isInnerException ? XML_EXCEPTION_INNEREXCEPTION : XML_EXCEPTION,
                new XElement(XML_EXCEPTION_TYPE, exception.GetType().FullName),
                new XElement(XML_EXCEPTION_TIME, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                new XElement(XML_EXCEPTION_DESCRIPTION, exception.Message),
                new XElement(XML_EXCEPTION_METHOD, exception.TargetSite != null ? exception.TargetSite.ToString() : null),
                new XElement(XML_EXCEPTION_HELPLINK, exception.HelpLink),
                new XElement(XML_EXCEPTION_TRACE, exception.StackTrace));
        }

        /// <summary>
        /// Wyszukuje wewnętrzny wyjątek tego wyjątku, którego typem jest SqlException.
        /// </summary>
        /// <param name="exception">Wyjątek</param>
        /// <returns><see cref="SqlException"/> lub <c>null</c> jeżeli żaden z wewnętrznych wyjątków nie jest typu SqlException</returns>
        public static SqlException FindSqlException(this Exception exception)
        {
            // Recursion ends at the end of the chain, so the result is null when no exception in
            // the chain is a SqlException.
            if (exception == null)
                return null;

            var sqlException = exception as SqlException;
            if (sqlException != null)
                return sqlException;

            return FindSqlException(exception.InnerException);
        }
    }
}
