/*
 * Reports counts of database tables and views, triggers and scalar functions, plus version
 * information.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class CurrentDatabaseInformation
    {
        public int TablesAndViewsCount { get; set; }
        public int TriggerCount { get; set; }
        public int ScalarFunctionsCount { get; set; }
        public VersionNumber VersionNumber { get; set; }
        public string SubiektVersion { get; set; }
    }
}
