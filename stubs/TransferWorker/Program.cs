// A stand-in for the backup upload worker that the backup-transfer monitor (004, TransferJob.cs) starts.
// It speaks the monitor's line protocol on standard input/output: it answers the version line, reads the
// backup path, the retention name and the Base64 startup file, then reports STATE Checking and
// STATE Transferring Progress <done>/<total> while it copies the backup file into its target folder
// (environment variable TRANSFERWORKER_TARGET, else "uploaded" beside this program), and exits 0.
// Any error is reported as STATE Failed, with the message, a blank line and the detail on standard error,
// and exit code 1. It never asks the monitor to CONNECT.
using System;
using System.IO;

namespace TransferWorker
{
    static class Program
    {
        static int Main()
        {
            var greeting = Console.ReadLine();
            if (greeting == null || !greeting.StartsWith("BackupTransfer Monitor Version "))
            {
                return 2;
            }
            Console.WriteLine("BackupTransfer Worker (stand-in) Version 1.0");
            var backupPath = Console.ReadLine();
            Console.ReadLine(); // retention name: kept by the receiving side, not by this stand-in
            var startupFile = Console.ReadLine();
            try
            {
                Console.WriteLine("STATE Checking");
                Convert.FromBase64String(startupFile ?? "");
                var target = Environment.GetEnvironmentVariable("TRANSFERWORKER_TARGET");
                if (String.IsNullOrEmpty(target))
                {
                    target = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "uploaded");
                }
                Directory.CreateDirectory(target);
                using (var source = File.OpenRead(backupPath))
                using (var copy = File.Create(Path.Combine(target, Path.GetFileName(backupPath))))
                {
                    long total = source.Length, done = 0;
                    Console.WriteLine("STATE Transferring Progress 0/" + total);
                    var buffer = new byte[64 * 1024];
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        copy.Write(buffer, 0, read);
                        done += read;
                        Console.WriteLine("STATE Transferring Progress " + done + "/" + total);
                    }
                }
                return 0;
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception.Message);
                Console.Error.WriteLine();
                Console.Error.Write(exception.ToString());
                Console.Error.Flush();
                Console.WriteLine("STATE Failed " + exception.GetType().Name);
                return 1;
            }
        }
    }
}
