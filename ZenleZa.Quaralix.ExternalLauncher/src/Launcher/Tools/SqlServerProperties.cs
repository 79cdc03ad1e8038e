/*
 * Holds SQL Server instance properties whose setters are internal and which start from sentinel
 * "not set" values; IsBackupCompressionSupported combines version and edition and throws until
 * both have been assigned.
 */
using System;

namespace ZenleZa.Quaralix.Launcher.Tools
{

    public class SqlServerProperties
    {
        public static readonly SqlServerEdition NoneEditionId = (SqlServerEdition) 0;
        public static readonly Version NoneProductVersion = new Version(0, 0, 0, 0);

        public SqlServerProperties()
        {
            EditionName = null;
            EditionId = NoneEditionId;
            IsFullTextInstalled = null;
            IsFilestreamAvailable = null;
            ProductVersion = NoneProductVersion;
        }

        public string EditionName { get; internal set; }
        public SqlServerEdition EditionId { get; internal set; }

        public bool? IsFullTextInstalled { get; internal set; }
        public bool? IsFilestreamAvailable { get; internal set; }
        public Version ProductVersion { get; internal set; }

        public bool IsBackupCompressionSupported
        {
            get
            {
                if (ProductVersion == NoneProductVersion)
                    throw new InvalidOperationException("ProductVersion not set");

                if (EditionId == NoneEditionId)
                    throw new InvalidOperationException("EditionId not set");

                // Version(10, 50) leaves build and revision undefined, so 10.50.1600.1 passes
                // while 10.0.5500.0 fails.
                bool testedVersion = ProductVersion >= new Version(10, 50);
                // Express, Express_WithAdvancedServices, Web and SqlAzure are left out, so they
                // report false even at a passing version.
                bool testedEdition = EditionId == SqlServerEdition.Developer
                                     || EditionId == SqlServerEdition.Enterprise
                                     || EditionId == SqlServerEdition.Enterprise_CoreBasedLicensing
                                     || EditionId == SqlServerEdition.EnterpriseEvaluation
                                     || EditionId == SqlServerEdition.BusinessIntelligence
                                     || EditionId == SqlServerEdition.Standard;
                return testedVersion && testedEdition;
            }
        }
    }
}
