namespace Zenrilio.Core.SyncDomain.Enums
{
    /// <summary>
    /// Byte-backed status codes. Every code that ServiceStartStatusEnum also has carries the same
    /// number, and this enum adds ValidSynchronization (90) and 131 to 133. Casting a value from
    /// one enum to the other therefore keeps its meaning. Parsing by name does not, because code 21
    /// is spelled InstalationSuccess here and InstalationSucces there. The default is 0,
    /// CannotConnectDataBase.
    /// </summary>
    public enum SynchronizerStartStatusEnum : byte
    {
        CannotConnectDataBase = 0,
        ArgsInvalid = 3,
        DataBaseConnectionValid = 11,
        InstalationSuccess = 21,
        InstalationError = 22,
        DataBaseAlreadyInstalled = 23,
        DataBaseNotYetInstalled = 24,
        DataBaseIsIncorrectlyInstalled = 25,
        UninstallSucces = 26,
        UninstallError = 27,
        NotSupportedSubiektVersion = 28,
        ClearSuccess = 31,
        ClearError = 32,
        AllTriggersDisabledSucces = 41,
        AllTriggersDisabledError = 42,
        AllTriggersEnableSucces = 43,
        AllTriggersEnableError = 44,
        WindowsServiceStartSuccess = 51,
        WindowsServiceStartError = 52,
        WindowsServiceStopSuccess = 53,
        WindowsServiceStopError = 54,
        CannotChangeServiceStartup = 56,
        ChangeServiceStartupSuccess = 57,
        NoActivationKey = 71,
        ServiceArgsValid = 80,
        ValidSynchronization = 90,
        CanceledByUser = 100,        
        InvalidSubiektUserPassword = 131,
        CannotConnectWithSubiekt = 132,
        SubiektConnectionValid = 133
    }
}
