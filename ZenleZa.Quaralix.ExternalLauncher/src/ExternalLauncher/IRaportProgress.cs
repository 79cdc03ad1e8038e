/*
 * Defines a callback for reporting progress as step out of total.
 */
namespace ZenleZa.Quaralix.ExternalLauncher
{
    public interface IRaportProgress
    {
        /// <summary>
        /// Takes the current step and the total step count.
        /// </summary>
        void RaportProgress(int step, int total);
    }
}
