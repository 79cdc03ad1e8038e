/*
 * Turns selected Windows messages into .NET events by acting as a WinForms message filter.
 * PreFilterMessage compares each message id with WindowMessages. NeedUpdate and Close are always
 * checked and are left to continue to their window, while the configuration-specific messages are
 * checked only after registration and are consumed. Each handled id is debounced: its finish time
 * is stored in a concurrent dictionary, and a repeat within two seconds is ignored. Delete is also
 * guarded by a process-wide semaphore, so a second Delete that arrives while one is still running
 * is dropped.
 */
namespace Zenrilio.Sync.App
{
    using System;
    using System.Threading;
    using System.Windows.Forms;
    using System.Collections.Concurrent;

    public sealed class ZenrilioSyncApplicationNotifications : IMessageFilter, IZenrilioSyncApplicationNotifications
    {
        public event EventHandler NeedUpdate;
        public event EventHandler SendWizardUpgradeData;
        public event EventHandler Delete;
        public event EventHandler AttachToExistingWebsite;
        public event EventHandler Close;

        private ConcurrentDictionary<uint, DateTime> _messageProcessingFinishTimes = new ConcurrentDictionary<uint, DateTime>();

        public ZenrilioSyncApplicationNotifications()
        {
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WindowMessages.NeedUpdate)
            {
                if (!LastMessageProcessingFinishedAFewMillisecondsAgo(WindowMessages.NeedUpdate))
                {
                    OnNeedUpdate();
                    MarkMessageProcessingFinished(WindowMessages.NeedUpdate);
                }

                // Returning false lets the message still be dispatched normally, whether the event
                // was raised or skipped.
                return false;
            }

            if (m.Msg == WindowMessages.Close)
            {
                if (!LastMessageProcessingFinishedAFewMillisecondsAgo(WindowMessages.Close))
                {
                    OnClose();
                    MarkMessageProcessingFinished(WindowMessages.Close);
                }

                return false;
            }

            if (WindowMessages.ArePodmiotSpecificMessagesRegistered)
            {
                // A debounced repeat of this message fails its condition, falls through the other
                // branches and ends with false. It is therefore not consumed, unlike a debounced
                // Delete.
                if (m.Msg == WindowMessages.SendWizardUpgradeData && !LastMessageProcessingFinishedAFewMillisecondsAgo(WindowMessages.SendWizardUpgradeData))
                {
                    OnSendWizardUpgradeData();
                    MarkMessageProcessingFinished(WindowMessages.SendWizardUpgradeData);

                    return true;
                }
                else if (m.Msg == WindowMessages.AttachToExistingWebsite && !LastMessageProcessingFinishedAFewMillisecondsAgo(WindowMessages.AttachToExistingWebsite))
                {
                    OnAttachToExistingWebsite();
                    MarkMessageProcessingFinished(WindowMessages.AttachToExistingWebsite);

                    return true;
                }
                else if (m.Msg == WindowMessages.Delete)
                {
                    // A zero timeout never blocks. If a Delete still holds the semaphore, even one
                    // further up the same thread's stack, this one is skipped but still consumed.
                    if (semaphore.WaitOne(0))
                    {
                        try
                        {
                            if (!LastMessageProcessingFinishedAFewMillisecondsAgo(WindowMessages.Delete))
                            {
                                OnDelete();
                                MarkMessageProcessingFinished(WindowMessages.Delete);
                            }
                        }
                        finally
                        {
                            semaphore.Release();
                        }
                    }
                    return true;
                }
            }

            return false;
        }

        private void OnNeedUpdate()
        {
            // Copying the delegate first avoids a race where the last handler unsubscribes between
            // the null check and the call. The other On methods follow the same pattern.
            var needUpdate = NeedUpdate;
            if (needUpdate != null)
            {
                needUpdate(this, EventArgs.Empty);
            }
        }

        private void OnSendWizardUpgradeData()
        {
            var sendWizardUpgradeData = SendWizardUpgradeData;
            if (sendWizardUpgradeData != null)
            {
                sendWizardUpgradeData(this, EventArgs.Empty);
            }
        }

        private void OnDelete()
        {
            var delete = Delete;
            if (delete != null)
            {
                delete(this, EventArgs.Empty);
            }
        }

        private void OnAttachToExistingWebsite()
        {
            var attachToExistingWebsite = AttachToExistingWebsite;
            if (attachToExistingWebsite != null)
            {
                attachToExistingWebsite(this, EventArgs.Empty);
            }
        }

        //poniewaz niektore z analizowanych komunikatow byly wysylane wielokrotnie,
        //dodano zeby nie przetwarzaly sie ponownie w ciagu 2 sekund
        private bool LastMessageProcessingFinishedAFewMillisecondsAgo(uint message)
        {
            DateTime lastTime;
            if (_messageProcessingFinishTimes.TryGetValue(message, out lastTime))
            {
                // The window counts from when the previous handler finished. For example, if it
                // finished at 10.0 s, a repeat at 11.8 s gives 1800 ms and is ignored, while one
                // at 12.1 s gives 2100 ms and runs.
                return (DateTime.Now - lastTime).TotalMilliseconds < 2000;
            }

            // No stored time means the message has not been processed yet, so it runs.
            return false;
        }

        private void MarkMessageProcessingFinished(uint message)
        {
            DateTime currentTime = DateTime.Now;
            // AddOrUpdate stores the current time whether or not the id was seen before, and the
            // update lambda ignores the old value.
            _messageProcessingFinishTimes.AddOrUpdate(message, currentTime, (key, value) => { return currentTime; });
        }

        private void OnClose()
        {
            var close = Close;
            if (close != null)
            {
                close(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Being static, the Delete guard is shared by every instance in the process. An initial
        /// and maximum count of one makes it a single-entry lock.
        /// </summary>
        private static Semaphore semaphore = new Semaphore(1, 1);
    }
}
