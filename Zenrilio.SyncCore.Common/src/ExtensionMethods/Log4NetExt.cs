/*
 * Writes the service start parameters to a log4net logger as one Info line: a fixed prefix, the
 * connection string with its password masked by ServiceArgs, and the sync start command. A null
 * logger or null arguments throw ArgumentNullException.
 */
using System;
using System.Text;

using log4net;

using Zenrilio.SyncCore.Common.ServiceArguments;

namespace Zenrilio.SyncCore.Common.ExtensionMethods
{
    public static class Log4NetExt
    {
        public static void InfoExt(this ILog log, ServiceArgs serviceArgs)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
            if (serviceArgs == null)
            {
                throw new ArgumentNullException("serviceArgs");
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("Parametry uruchomieniowe usługi: ");
            sb.Append(" ConnectionString: ").Append(serviceArgs.GetConnectionStringWithoutPassword());
            sb.Append(" SyncStartCommand: ").Append(serviceArgs.SyncStartCommand);

            log.Info(sb.ToString());
        }
    }
}
