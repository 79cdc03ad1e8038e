/*
 * Logging contract covering exceptions, optionally with a caller message, plus errors and plain
 * messages; implementations choose the output.
 */
using System;

namespace ZenleZa.Quaralix.ExternalLauncher.Tools.Logging
{
    public interface ILog
    {
        void LogException(Exception exception);
        void LogException(Exception exception, string message);
        void LogError(string message);
        void LogMessage(string message);
    }
}
