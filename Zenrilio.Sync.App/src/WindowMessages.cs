/*
 * Holds window message identifiers obtained by name from RegisterWindowMessage, which returns the
 * same identifier to every process that registers the same string, so separate instances can
 * exchange these messages. NeedUpdate and Close are registered during static initialization. The
 * configuration-specific messages stay zero until RegisterPodmiotSpecificMessages is called.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Zenrilio.Sync.App
{
    /// <summary>
    /// Komunikaty okienkowe używane w aplikacji
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Delete", Justification = "Nie można zmienić tej nazwy.")]
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "publicznej", Justification = "Nie można zmienić tej nazwy.")]
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "publicznej", Justification = "Nie można zmienić tej nazwy.")]
    public static class WindowMessages
    {
        /// <summary>
        /// Komunikat informujący o potrzebie aktualizacji Synchronizatora
        /// </summary>
        public static readonly uint NeedUpdate = NativeMethods.RegisterWindowMessage("SynchronizatorTorrorex.Aktualizacja");

        /// <summary>
        /// Becomes true only after RegisterPodmiotSpecificMessages has assigned all three
        /// configuration-specific identifiers, so check it before relying on them.
        /// </summary>
        public static bool ArePodmiotSpecificMessagesRegistered { get; private set; }

        public static uint SendWizardUpgradeData { get; private set; }

        public static uint Delete { get; private set; }

        public static uint AttachToExistingWebsite { get; private set; }

        /// <summary>
        /// Appending the configuration name gives each configuration its own identifiers, so
        /// messages for one configuration do not reach processes using another; an empty or
        /// whitespace name throws ArgumentNullException.
        /// </summary>
        public static void RegisterPodmiotSpecificMessages(string configName)
        {
            if (String.IsNullOrWhiteSpace(configName))
                throw new ArgumentNullException("configName");

            SendWizardUpgradeData = NativeMethods.RegisterWindowMessage(String.Format(CultureInfo.InvariantCulture, @"SynchronizatorTorrorex.WyslijDaneUpgrade.{0}", configName));

            Delete = NativeMethods.RegisterWindowMessage(String.Format(CultureInfo.InvariantCulture, @"SynchronizatorTorrorex.UsunWitryne.{0}", configName));

            AttachToExistingWebsite = NativeMethods.RegisterWindowMessage(String.Format(CultureInfo.InvariantCulture, @"SynchronizatorTorrorex.PodlaczDoIstniejacej.{0}", configName));

            // Set last so the flag is never true while an identifier is still unassigned.
            ArePodmiotSpecificMessagesRegistered = true;
        }

        /// <summary>
        /// Komunikat zmuszający program do zamknięcia
        /// </summary>
        public static readonly uint Close = NativeMethods.RegisterWindowMessage("SynchronizatorTorrorex.Zamknij");
    }
}
