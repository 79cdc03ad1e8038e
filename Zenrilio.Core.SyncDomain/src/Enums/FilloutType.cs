namespace Zenrilio.Core.SyncDomain.Enums
{
    /// <summary>
    /// Dane, których ponowne wypełnienie zleca sklep.
    /// </summary>
    public enum FilloutType
    {
        MeasurementUnits
    }
}
