/*
 * Export side of synchronization: wizard registration and upgrade, recovery, website deletion or
 * attachment, and a standard pass. The standard pass also receives a FailedSynchroObjects
 * instance. Progress handlers are registered in the same way as on the import service.
 */
using System;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.SyncCore.Common.Services;

namespace Zenrilio.SyncCore.Common.Interfaces
{
    public interface ISynchroExportService
    {
        void SendWizardRegistrationData();

        string SendWizardUpgradeData();

        bool StartSimpleRecovery(AdminCredentialsDto credentials);

        bool DeleteWebsite(AdminCredentialsDto credentials);

        void MarkSimpleRecoveryDone();

        string AttachToExistingWebsite(AdminCredentialsWebsiteDto credentials);

        void StandardSynchronization(SyncSettingsDto settings, FailedSynchroObjects failedSynchroObjects);

        void RegisterProgressChangedHandler(EventHandler<ProgressChangedEventArgs> handler);
    }
}
