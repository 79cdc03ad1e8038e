namespace Zenrilio.ConnectorAPI.Enums
{
    /// <summary>
    /// Stored as a tinyint in fnx__Zenrilio.mt_SyncState: the clearing of the local database writes 0,
    /// attaching to an existing website writes 3.
    /// </summary>
    public enum SynchronizationStateEnumAPI
    {
        NotSet = 0,
        MainOpened = 1,
        SecondaryOpened = 2,
        Completed = 3,
        InProgress = 4,
        SecondaryDataIsSynchronized = 5,
    }
}
