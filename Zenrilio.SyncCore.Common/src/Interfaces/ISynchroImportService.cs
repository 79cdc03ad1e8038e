/*
 * Import side: one standard pass driven by a SyncChangedDataDto, with the same progress-handler
 * registration as the export service.
 */
using System;
using Zenrilio.Core.SyncDomain.DTO;

namespace Zenrilio.SyncCore.Common.Interfaces
{
    public interface ISynchroImportService
    {
        void StandardSynchronization(SyncChangedDataDto syncChangedData);

        void RegisterProgressChangedHandler(EventHandler<ProgressChangedEventArgs> handler);
    }
}
