// Example of the backup-transfer monitor control (004): BackupTransferMonitor.exe [jobs folder] [backup file ...]
// Each backup file named on the command line first gets a job file (TransferJobDefinition.ToXElement) in the
// folder, whose worker is the stand-in TransferWorker.exe beside this program. Every job file of the folder is
// then read back (FromXElement), shown in a TransferJobControl and started.
using System;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using ZenleZa.Quaralix.BackupTransfer;
using ZenleZa.Quaralix.BackupTransfer.Monitor;

namespace BackupTransferMonitor
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var folder = args.Length > 0 ? args[0] : TransferJobDefinition.DefaultJobsDirectory;
            Directory.CreateDirectory(folder);
            var worker = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TransferWorker.exe");
            foreach (var backup in args.Skip(1))
            {
                var definition = new TransferJobDefinition(Path.GetFullPath(backup), BackupRetention.Week, worker, Encoding.UTF8.GetBytes("przyklad"));
                definition.ToXElement().Save(Path.Combine(folder, Path.GetFileName(backup) + "." + TransferJobDefinition.JobExtension));
            }

            var form = new Form { Text = "Wysyłanie kopii zapasowych", Width = 360, Height = 240 };
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoScroll = true };
            form.Controls.Add(panel);
            foreach (var file in Directory.GetFiles(folder, "*." + TransferJobDefinition.JobExtension))
            {
                // The open file is the job's definition lock until the job ends.
                var definitionLock = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read);
                var definition = TransferJobDefinition.FromXElement(XElement.Load(definitionLock));
                if (definition == null)
                {
                    definitionLock.Dispose();
                    continue;
                }
                var job = new TransferJob(definition, definitionLock, null);
                panel.Controls.Add(new TransferJobControl { Job = job, MinimumSize = new Size(200, 55) });
                form.Shown += (sender, e) => job.Start();
                form.FormClosed += (sender, e) => job.Dispose();
            }
            Application.Run(form);
        }
    }
}
