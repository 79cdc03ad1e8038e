using Microsoft.Data.SqlClient;
using System;

namespace ZenleZa.Quaralix.ExternalLauncher.Tools
{
    public class SqlServerProperties
    {
        /// <summary>
        /// Sentinels for unset values; the readers compare against these instead of using null.
        /// </summary>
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

        public string ServerName { get; internal set; }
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
                else if (EditionId == NoneEditionId)
                    throw new InvalidOperationException("EditionId not set");

                // Example: 10.50.1600.1 is greater than 10.50, whose Build is -1, so it passes;
                // any 10.0.x version fails.
                var versionIsGreatherThanSql2008 = ProductVersion >= new Version(10, 50);
                var editionSupportsCompression = EditionId == SqlServerEdition.Developer ||
                                                 EditionId == SqlServerEdition.Enterprise ||
                                                 EditionId == SqlServerEdition.Enterprise_CoreBasedLicensing ||
                                                 EditionId == SqlServerEdition.EnterpriseEvaluation
                                                 ||
                                                 EditionId == SqlServerEdition.BusinessIntelligence ||
                                                 EditionId == SqlServerEdition.Standard;

                return versionIsGreatherThanSql2008 && editionSupportsCompression;
            }
        }
    }
}
