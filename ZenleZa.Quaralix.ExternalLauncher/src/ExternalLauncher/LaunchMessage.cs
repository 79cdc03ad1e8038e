namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Parametry uruchomienia produktu przekazywane programom zewnętrznym (konektorowi).
    /// </summary>
    public sealed class LaunchMessage
    {
        /// <summary>
        /// Pierwszy wiersz postaci B: nazywa format treści, która po nim następuje (JSON formatu D).
        /// </summary>
        internal const string FormatBHeader = "LaunchMessage D";

        public ArtifactIdentity Product { get; set; }
        public string ProductDatabaseServerName { get; set; }
        public string ProductDatabaseName { get; set; }
        public bool ProductDatabaseIntegratedSecurity { get; set; }
        public string ProductDatabaseLoginName { get; set; }
        public string ProductDatabaseLoginPassword { get; set; }
        public bool ProductDatabaseEncryptedConnection { get; set; }
        public string ProductDatabaseImpersonatedUserName { get; set; }
        public string WorkingDirectory { get; set; }
        public string BinariesDirectory { get; set; }
        public string ConfigDirectory { get; set; }
        public string DeploymentName { get; set; }
        public string StartupFile { get; set; }
        public string DistributionDatabaseServerName { get; set; }
        public string DistributionDatabaseName { get; set; }
        public bool DistributionDatabaseIntegratedSecurity { get; set; }
        public string DistributionDatabaseLoginName { get; set; }
        public string DistributionDatabaseLoginPassword { get; set; }
        public bool DistributionDatabaseEncryptedConnection { get; set; }
        public string DistributionDatabaseImpersonatedUserName { get; set; }
        public string LauncherLocation { get; set; }
        public string LaunchScenarioName { get; set; }
        public string ProductVersionDisplayNameShort { get; set; }
        public string ProductVersionDisplayName { get; set; }

        /// <summary>
        /// Bez produktu, bazy produktu (serwer, nazwa, login, o ile nie logowanie zintegrowane)
        /// i katalogu binariów produktu nie da się uruchomić.
        /// </summary>
        public bool HasNecessaryData =>
            Product != null &&
            !string.IsNullOrEmpty(ProductDatabaseServerName) &&
            !string.IsNullOrEmpty(ProductDatabaseName) &&
            (ProductDatabaseIntegratedSecurity || !string.IsNullOrEmpty(ProductDatabaseLoginName)) &&
            !string.IsNullOrEmpty(BinariesDirectory);

        /// <summary>
        /// Postać B: wiersz nagłówka, po nim treść w formacie D.
        /// </summary>
        public string ToFormatB()
        {
            return LaunchMessageFormatD.Write(this, FormatBHeader);
        }
    }
}
