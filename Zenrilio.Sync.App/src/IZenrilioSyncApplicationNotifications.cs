/*
 * A Windows Forms message filter with five parameterless events: attach, delete, update,
 * upgrade-data and close.
 */
namespace Zenrilio.Sync.App
{
    using System;
    using System.Windows.Forms;

    public interface IZenrilioSyncApplicationNotifications : IMessageFilter
    {
        event EventHandler AttachToExistingWebsite;

        event EventHandler Delete;

        event EventHandler NeedUpdate;

        event EventHandler SendWizardUpgradeData;

        event EventHandler Close;
    }
}
