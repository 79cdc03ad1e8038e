using System.IO;

namespace Zenrilio.SyncCore.Common.Utils
{
    /// <summary>
    /// Wrapper class to wrap around the normal IO object and provide
    /// auto-flushing
    /// </summary>
    public class StreamWriterWrapper
    {
        /// <summary>
        /// Gets or sets the writer.
        /// </summary>
        /// <value>
        /// The writer.
        /// </value>
        private StreamWriter Writer { get; set; }

        /// <summary>
        /// Shared by every caller; whichever of Instance or GetInstance runs first fixes the file,
        /// and later file paths are ignored.
        /// </summary>
        private static StreamWriterWrapper instance;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamWriterWrapper"/> class.
        /// </summary>
        private StreamWriterWrapper()
        {
            try
            {
                // CreateText overwrites any existing file. A failure is swallowed and leaves
                // Writer null, which turns WriteLine into a no-op, so a file that cannot be
                // created does not throw to callers.
                Writer = File.CreateText("C:/Temp/InstalationLogs.txt");
                Writer.AutoFlush = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamWriterWrapper"/> class.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        private StreamWriterWrapper(string filePath)
        {
            try
            {
                Writer = File.CreateText(filePath);
                Writer.AutoFlush = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static StreamWriterWrapper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StreamWriterWrapper();
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public static StreamWriterWrapper GetInstance(string filePath)
        {
            if (instance == null)
            {
                instance = new StreamWriterWrapper(filePath);
            }

            return instance;
        }

        /// <summary>
        /// Writes the line.
        /// </summary>
        /// <param name="str">The string to be writen to the file.</param>
        public void WriteLine(string str)
        {
            // A null Writer or null text writes nothing; each line is flushed so it reaches the
            // file at once.
            if (Writer != null && str != null)
            {
                Writer.WriteLine(str);
                Writer.Flush();
            }
        }
    }
}
