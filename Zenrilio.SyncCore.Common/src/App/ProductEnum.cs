namespace Zenrilio.SyncCore.Common.App
{
    /// <summary>
    /// Selects which desktop product line the service works against.
    /// </summary>
    public enum ProductEnum
    {
        GT = 0,
        Nexo = 1,
        // The product whose boss password the application asks for (SubiektPasswordGetter); its
        // password is kept from the saved configuration (SyncLaunchArgsHelper).
        Subiekt = Nexo
    }
}
