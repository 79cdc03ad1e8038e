namespace ZenleZa.Quaralix.BackupTransfer.Monitor
{
    /// <summary>
    /// Ready is the state of a new job. Checking and Transferring are parsed by name from the
    /// worker's STATE lines.
    /// </summary>
    internal enum TransferJobState
    {
        Ready,
        Checking,
        Transferring,
        Paused,
        Failed,
        Finished,
        Cancelled
    }
}
