using System;

namespace ZenleZa.Quaralix.Launcher.Tools
{
    /// <summary>
    /// Interfejs Loga do użytku wewnątrz serwisu Quaralix Synchro
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Zapisuje wiadomość do loga
        /// </summary>
        /// <param name="message">tekst, który ma być zapisany do loga</param>
        void LogMessage(string message);

        /// <summary>
        /// Zapisuje wyjątek do loga
        /// </summary>
        /// <param name="exception">wyjątek, który należy zapisać do loga</param>
        void LogException(Exception exception);
    }
}
