/*
 * Reads the LogExtendedExceptionInfo app setting on first access and caches the result; any
 * nonzero integer means true, and a missing or non-integer value throws from int.Parse.
 */
using System.Configuration;

namespace Zenrilio.SyncCore.Common.Services
{
    public sealed class SyncAppSettingsService : ISyncAppSettingsService
    {
        private bool? _extendedLogging;

        public bool ExtendedLogging
        {
            get
            {
                if (!_extendedLogging.HasValue)
                {
                    _extendedLogging = int.Parse(ConfigurationManager.AppSettings["LogExtendedExceptionInfo"]) != 0;
                }

                return _extendedLogging.Value;
            }
        }
    }
}
