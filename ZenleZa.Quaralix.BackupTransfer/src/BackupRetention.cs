namespace ZenleZa.Quaralix.BackupTransfer
{
    /// <summary>
    /// How long the uploaded copy is kept. The name of the value is sent to the worker and written
    /// to the job file.
    /// </summary>
    public enum BackupRetention
    {
        Week,
        Month,
        Year
    }
}
