using System;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Błąd dostępu do bazy pakietów; komunikat i przyczyna pochodzą z wyjątku wewnętrznego.
    /// </summary>
    [Serializable]
    public sealed class DatabaseException
        : Exception
    {
        internal DatabaseException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }
}
