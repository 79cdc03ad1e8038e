namespace Zenrilio.Core.SyncDomain.Authorization
{
    /// <summary>
    /// Implicit values: LowLevelToken is 0 and therefore the default.
    /// </summary>
    public enum ZenrilioAccessTokenType
    {
        LowLevelToken,
        HighLevelToken,
        SynchroTorrorex,
        Sync,
        UserAccessToken,
    }
}
