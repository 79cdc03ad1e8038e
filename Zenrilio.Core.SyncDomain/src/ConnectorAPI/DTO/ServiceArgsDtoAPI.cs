using System.Data.SqlClient;

namespace Zenrilio.ConnectorAPI.DTO
{
    /// <summary>
    /// What a connector needs to reach the ERP database and the host program. Mapped by name from the
    /// synchronizer's launch arguments; DeploymentsDirectory and LaunchMessage serve the Nexo connector.
    /// </summary>
    public class ServiceArgsDtoAPI
    {
        public string PodmiotName { get; set; }
        public string DataSource { get; set; }
        public string InitialCatalog { get; set; }
        public string DatabaseUserUserName { get; set; }
        public string DatabaseUserPassword { get; set; }
        public bool EncryptDatabaseUserPass { get; set; }
        public bool IntegratedSecurity { get; set; }
        public string SubiektUserName { get; set; }
        public string SubiektUserPass { get; set; }
        public bool SubiektSingleUser { get; set; }
        public string DeploymentsDirectory { get; set; }
        public string LaunchMessage { get; set; }

        /// <summary>
        /// Built the same way as the launch arguments' connection string.
        /// </summary>
        public string GetConnectionString()
        {
            return new SqlConnectionStringBuilder
            {
                DataSource = DataSource,
                InitialCatalog = InitialCatalog,
                IntegratedSecurity = IntegratedSecurity,
                Password = DatabaseUserPassword,
                UserID = DatabaseUserUserName,
                Encrypt = EncryptDatabaseUserPass,
                ConnectTimeout = 60
            }.ToString();
        }
    }
}
