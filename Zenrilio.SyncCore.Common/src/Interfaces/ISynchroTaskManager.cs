/*
 * Extends ITask with the same three start and stop calls that IImportExportSynchroTask declares.
 */
namespace Zenrilio.SyncCore.Common.Interfaces
{
    public interface ISynchroTaskManager : ITask
    {
        /// <summary>
        /// Powoduje natychmiastowe włączenie synchronizacji.
        /// </summary>
        void InstantStartSynchronization();

        void StartSynchronization();

        void StopSynchronization();
    }
}
