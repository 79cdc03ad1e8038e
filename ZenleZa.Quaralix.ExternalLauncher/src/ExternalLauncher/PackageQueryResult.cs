using System;

namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Wiersz wyniku zapytania o pakiety. Manifest i Package są null, gdy zakres zapytania ich nie
    /// obejmował albo manifest nie dał się odczytać.
    /// </summary>
    public sealed class PackageQueryResult
    {
        public PackageQueryResult(ArtifactIdentity identity, long size, Lazy<PackageManifest> manifest, Lazy<Package> package)
        {
            Identity = identity;
            Size = size;
            Manifest = manifest;
            Package = package;
        }

        public ArtifactIdentity Identity { get; }
        public long Size { get; }
        public Lazy<PackageManifest> Manifest { get; }
        public Lazy<Package> Package { get; }
    }
}
