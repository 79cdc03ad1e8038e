/*
 * Registers the window message identifiers tied to one configuration name. A null, empty or
 * whitespace-only name is rejected with ArgumentNullException.
 */
namespace Zenrilio.Sync.App
{
    using System;
    using System.Windows.Forms;

    public sealed class PodmiotSpecificMessages : IPodmiotSpecificMessages
    {
        public void RegisterMessages(string configName)
        {
            if (String.IsNullOrWhiteSpace(configName))
            {
                throw new ArgumentNullException("configName");
            }
            WindowMessages.RegisterPodmiotSpecificMessages(configName);
        }
    }
}
