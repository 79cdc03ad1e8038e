namespace Zenrilio.Core.SyncDomain.Authorization
{
    /// <summary>
    /// Implicit values: LowLevel is 0 and therefore the default.
    /// </summary>
    public enum ZenrilioAccessTokenType
    {
        LowLevel,
        HighLevel,
    }
}
