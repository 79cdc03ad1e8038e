/*
 * Start defaults to AttachedToParent, so a task started inside another task attaches to it unless
 * the caller passes other options.
 */
using System.Threading.Tasks;

namespace Zenrilio.SyncCore.Common.Interfaces
{
    public interface IImportExportSynchroTask
    {
        void Start(TaskCreationOptions taskCreationOptions = TaskCreationOptions.AttachedToParent);

        void StartSynchronization();

        void StopSynchronization();

        void InstantStartSynchronization();
    }


}
