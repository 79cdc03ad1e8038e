using Microsoft.Data.SqlClient;
using System;
using System.IO;
using System.Linq;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Przygotowuje parametry uruchomienia produktu dla programów zewnętrznych.
    /// </summary>
    public static class ExternalWorkflow
    {
        /// <summary>
        /// Najnowszy pakiet produktu z tabeli InsLauncher.Packages bazy produktu wskazuje wdrożenie:
        /// katalog o nazwie tożsamości pakietu (np. "Nexo 1.0.0.0") w katalogu wdrożeń, w którym leżą
        /// binaria produktu.
        /// </summary>
        public static LaunchMessage GetLaunchMessage(string product, string connectionString, string deploymentsDirectory)
        {
            // Queries the exact product name, with no version and no prefix matching.
            var source = new SqlDatabasePackageSource(() => new SqlConnection(connectionString), null);
            // Rows without a manifest are skipped rather than failing the lookup. Of the rest, the
            // highest Identity.Version wins.
            var manifest = source.Query(new ArtifactQuerySpecification(product, null, false), PackageQueryScope.ManifestOnly)
                .Where(r => r.Manifest != null)
                .OrderByDescending(r => r.Identity.Version)
                .Select(r => r.Manifest.Value)
                .FirstOrDefault();

            // A product with no package is an error, never a null result.
            if (manifest == null)
                throw new PackageException($"Nie znaleziono pakietu produktu {product}.");

            var connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
            var deploymentName = manifest.Identity.ToString();
            var deploymentDirectory = Path.Combine(deploymentsDirectory, deploymentName);
            // Only the first launch scenario is used. With none, the scenario name and startup
            // file stay null. Otherwise StartupFile becomes a path under the deployment directory.
            var launchScenario = manifest.LaunchScenarios.FirstOrDefault();

            // Database settings are copied from the caller's connection string as given, including
            // the login and password when SQL authentication is used. Working and binaries
            // directories are the same folder.
            return new LaunchMessage
            {
                Product = manifest.Identity,
                ProductDatabaseServerName = connectionStringBuilder.DataSource,
                ProductDatabaseName = connectionStringBuilder.InitialCatalog,
                ProductDatabaseIntegratedSecurity = connectionStringBuilder.IntegratedSecurity,
                ProductDatabaseLoginName = connectionStringBuilder.UserID,
                ProductDatabaseLoginPassword = connectionStringBuilder.Password,
                ProductDatabaseEncryptedConnection = connectionStringBuilder.Encrypt,
                WorkingDirectory = deploymentDirectory,
                BinariesDirectory = deploymentDirectory,
                DeploymentName = deploymentName,
                LaunchScenarioName = launchScenario?.Name,
                StartupFile = launchScenario?.StartupFile != null ? Path.Combine(deploymentDirectory, launchScenario.StartupFile) : null,
                ProductVersionDisplayName = manifest.VersionDisplayName
            };
        }
    }
}
