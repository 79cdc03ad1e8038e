/*
 * Lists SQL Server editions as long-backed identifiers that SqlServerProperties compares against;
 * zero is not a member and is used there as the "edition not set" value.
 */
namespace ZenleZa.Quaralix.Launcher.Tools
{
    /// <summary>
    /// Members are matched by exact numeric value, so each number must stay unchanged.
    /// </summary>
    public enum SqlServerEdition : long
    {  
        Enterprise                                = 1804890536,
        Enterprise_CoreBasedLicensing             = 1872460670,
        EnterpriseEvaluation                      = 610778273,
        BusinessIntelligence                      = 284895786,
        Developer                                 = -2117995310,
        Express                                   = -1592396055,
        Express_WithAdvancedServices              = -133711905,
        Standard                                  = -1534726760,
        Web                                       = 1293598313,
        SqlAzure                                  = 1674378470,
    }
}
