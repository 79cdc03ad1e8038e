/*
 * Holds the settings a sync launch needs: product, database connection, the Subiekt user fields
 * and the Nexo deployments folder. SyncLaunchArgsHelper serializes the XmlElement properties into
 * encrypted config files and fills them from command-line keys. ConfigName is derived and not
 * stored. The connection-string methods build an SqlConnectionStringBuilder from these values.
 */
namespace Zenrilio.SyncCore.Common.ServiceArguments
{
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Xml.Serialization;

    using Zenrilio.Core.Infrastructure;
    using Zenrilio.SyncCore.Common.App;
    using Zenrilio.SyncCore.Common.ExtensionMethods;

    using log4net;

    public class SyncLaunchArgs
    {
        [XmlElement]
        public ProductEnum Product { get; set; }

        [XmlIgnore]
        public string ConfigName
        {
            get
            {
                // Example: DataSource "srv" and InitialCatalog "Shop" give "srv_Shop" before
                // invalid path characters are removed. The helper uses this as the config file
                // name, so launches for the same server and database read and write the same file.
                return string.Format(CultureInfo.InvariantCulture, "{0}_{1}", DataSource, InitialCatalog).RemoveInvalidPathCharacters();
            }
        }

        [XmlElement]
        public string PodmiotName { get; set; }

        [XmlElement]
        public string DataSource { get; set; }

        [XmlElement]
        public string InitialCatalog { get; set; }

        [XmlElement]
        public string DatabaseUserUserName { get; set; }

        [XmlElement]
        public string DatabaseUserPassword { get; set; }

        [XmlElement]
        public string DatabaseUserPasswordB64 { get; set; }

        [XmlElement]
        public bool EncryptDatabaseUserPass { get; set; }

        [XmlElement]
        public bool IntegratedSecurity { get; set; }

        [XmlElement]
        public bool TrustedConnection { get; set; }

        [XmlElement]
        public string SubiektUserName { get; set; }

        [XmlElement]
        public string SubiektUserPass { get; set; }

        [XmlElement]
        public string SubiektUserPassB64 { get; set; }

        [XmlElement]
        public bool EncryptSubiektUserPass { get; set; }

        [XmlElement]
        public string NexoDeploymentsDirectory { get; set; }
        [XmlElement]
        public bool SubiektSingleUser { get; set; }


        public string GetConnectionString()
        {
            return this.GetConnectionStringBuilder().ToString();
        }

        /// <summary>
        /// Only the password changes. "***" appears even when no password was set, because the
        /// builder always receives a Password value.
        /// </summary>
        public string GetConnectionStringWithoutPassword()
        {
            var builder = this.GetConnectionStringBuilder();
            builder.Password = "***";
            return builder.ToString();
        }

        private SqlConnectionStringBuilder GetConnectionStringBuilder()
        {
            // Null user name and password become empty strings. Encrypt takes its value from
            // EncryptDatabaseUserPass, and ConnectTimeout is 60 seconds.
            return new SqlConnectionStringBuilder
            {
                DataSource = DataSource,
                InitialCatalog = InitialCatalog,
                IntegratedSecurity = IntegratedSecurity,
                Password = DatabaseUserPassword ?? string.Empty,
                UserID = DatabaseUserUserName ?? string.Empty,
                Encrypt = EncryptDatabaseUserPass,
                ConnectTimeout = 60
            };
        }
    }
}
