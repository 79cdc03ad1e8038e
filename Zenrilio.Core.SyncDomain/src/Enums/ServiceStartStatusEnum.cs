/*
 * Byte-backed status codes with explicit, non-contiguous values grouped in ranges by area:
 * database and installation, clearing, triggers, Windows service, activation key and arguments,
 * and cancellation. Casting any other byte yields an unnamed value, so Enum.IsDefined tells real
 * codes apart. The default is 0, CannotConnectDataBase, so an unset status reads as a failed
 * database connection.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum ServiceStartStatusEnum : byte
    {
        CannotConnectDataBase = 0,
        ArgsInvalid = 3,
        DataBaseConnectionValid = 11,
        InstalationSucces = 21,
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
        CanceledByUser = 100
    }
}
