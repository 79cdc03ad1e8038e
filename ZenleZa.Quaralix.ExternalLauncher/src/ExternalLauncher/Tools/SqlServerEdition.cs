/*
 * Maps SQL Server editions to fixed numeric identifiers; the long base type also holds the
 * negative values, so compare editions by exact value.
 */
namespace ZenleZa.Quaralix.ExternalLauncher.Tools
{
    public enum SqlServerEdition : long
    {
        Enterprise = 1804890536,
        Enterprise_CoreBasedLicensing = 1872460670,
        EnterpriseEvaluation = 610778273,
        BusinessIntelligence = 284895786,
        Developer = -2117995310,
        Express = -1592396055,
        Express_WithAdvancedServices = -133711905,
        Standard = -1534726760,
        Web = 1293598313,
        SqlAzure = 1674378470
    }
}
