/*
 * Run takes one untyped state object; Abort has no arguments or result.
 */
namespace Zenrilio.SyncCore.Common.Interfaces
{
    public interface ITask
    {
        void Run(object state);

        void Abort();
    }
}
