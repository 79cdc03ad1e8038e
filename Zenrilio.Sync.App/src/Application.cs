namespace Zenrilio.Sync.App
{
    using System.Windows.Forms;

    /// <summary>
    /// IApplication over the static WinForms Application. Its name hides WinForms' Application in this
    /// namespace, so it also carries the static members the program reads.
    /// </summary>
    public sealed class Application : IApplication
    {
        public static string ExecutablePath
        {
            get { return System.Windows.Forms.Application.ExecutablePath; }
        }

        public void EnableVisualStyles()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
        }

        public void SetCompatibleTextRenderingDefault(bool defaultValue)
        {
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(defaultValue);
        }

        public void AddMessageFilter(IMessageFilter value)
        {
            System.Windows.Forms.Application.AddMessageFilter(value);
        }

        public void Run(ApplicationContext context)
        {
            System.Windows.Forms.Application.Run(context);
        }
    }
}
