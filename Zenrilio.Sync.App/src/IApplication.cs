/*
 * Mirrors the Windows Forms Application calls for visual styles, text rendering, message filters
 * and Run behind an interface.
 */
namespace Zenrilio.Sync.App
{
    using System.Windows.Forms;

    public interface IApplication
    {
        void EnableVisualStyles();

        void SetCompatibleTextRenderingDefault(bool defaultValue);

        void AddMessageFilter(IMessageFilter value);

        void Run(ApplicationContext context);
    }
}
