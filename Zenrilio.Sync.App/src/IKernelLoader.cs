/*
 * Loads product modules into a given Ninject kernel.
 */
namespace Zenrilio.Sync.App
{
    using Ninject;

    public interface IKernelLoader
    {
        void LoadProductModules(IKernel kernel);
    }
}
