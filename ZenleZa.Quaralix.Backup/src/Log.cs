/*
 * Appends lines of text to a log file at a fixed path and creates its folder first when needed.
 * Timestamped and exception entries are built as one string and then go through the same append
 * path. That path opens and closes the file on each call and swallows any write failure.
 */
using System;
using System.IO;
using System.Text;

namespace ZenleZa.Quaralix.Backup
{
    class Log
    {
        private string _path;

        public Log(string path)
        {
            _path = path;
        }

        internal void LogMessage(string message)
        {
            try
            {
                CreateDirectory();

                // The second argument opens the file in append mode, so earlier entries stay and a
                // missing file is created.
                using (StreamWriter sw = new StreamWriter(_path, true))
                    sw.WriteLine(message);
            }
            catch
            { }
        }

        internal void LogWithTimestamp(string message)
        {
            LogMessage(FormatTimestampedMessage(message));
        }

        internal void LogException(Exception exception)
        {
            LogMessage(GetExceptionMessage(exception));
        }

        private static string FormatTimestampedMessage(string message)
        {
            // The timestamp is day-month-two-digit-year with 24-hour time, separated from the
            // message by a tab.
            return String.Format("{0}\t{1}", DateTime.Now.ToString("dd-MM-yy HH:mm:ss"), message);
        }

        private static string GetExceptionMessage(Exception exception)
        {
            StringBuilder res = new StringBuilder();

            res.AppendFormat("{0} -- {1}\n", exception.GetType().FullName, exception.Message);
            res.AppendLine(exception.StackTrace);

            if (exception.InnerException != null)
            {
                res.AppendLine("---- InnerException: ");
                // Recursion walks the whole inner-exception chain, putting a marker line before
                // each nested entry.
                res.AppendLine(GetExceptionMessage(exception.InnerException));
            }

            return res.ToString();
        }

        private void CreateDirectory()
        {
            var folderPath = Path.GetDirectoryName(_path);
            // A bare file name gives an empty folder, so nothing is created and the file lands in
            // the working directory.
            if (!String.IsNullOrEmpty(folderPath) && !Directory.Exists(Path.GetDirectoryName(_path)))
                Directory.CreateDirectory(folderPath);
        }
    }
}
