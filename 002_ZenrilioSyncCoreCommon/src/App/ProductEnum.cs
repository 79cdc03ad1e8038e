namespace Zenrilio.SyncCore.Common.App
{
    /// <summary>
    /// Selects which desktop product line the service works against.
    /// </summary>
    public enum ProductEnum
    {
        GT = 0,
        Nexo = 1
    }
}
