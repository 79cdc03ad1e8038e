/*
 * Byte-backed states numbered 0 to 3, with NoState as the default. Each member has an EnumString
 * attribute holding its display text.
 */
namespace Zenrilio.Core.SyncDomain.Enums
{
    public enum SynchronizationStateEnum : byte
    {
        [EnumString("Nieznany stan")]
        NoState,
        [EnumString("Oczekiwanie na zakończenie kreatora")]
        WizardPending,
        [EnumString("Błąd podczas wysyłania danych niezbędnych do przejścia kreatora")]
        SendingRegistrationNecessaryDataError,
        [EnumString("Rozpoczęto standardową synchronizacje")]
        StandardSynchronizationStarted
    }
}
