namespace ZenleZa.Quaralix.ExternalLauncher
{
    /// <summary>
    /// Rodzaj zależności pakietu; w manifeście zapisywany nazwą (atrybut Kind).
    /// </summary>
    public enum PackageDependencyKind
    {
        Required,
        Optional
    }
}
