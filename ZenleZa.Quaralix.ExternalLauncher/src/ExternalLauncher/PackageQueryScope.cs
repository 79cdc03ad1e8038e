namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Zakres zapytania o pakiety. Kolejność wartości ma znaczenie: każdy zakres obejmuje kolumny
    /// zakresów niższych (SqlDatabasePackageSource porównuje je operatorem &gt;=).
    /// </summary>
    public enum PackageQueryScope
    {
        IdentityOnly,
        ManifestOnly,
        PackageLocalId
    }
}
