/*
 * Registers messages specific to a given configuration name.
 */
namespace Zenrilio.Sync.App
{
    public interface IPodmiotSpecificMessages
    {
        void RegisterMessages(string configName);
    }
}
