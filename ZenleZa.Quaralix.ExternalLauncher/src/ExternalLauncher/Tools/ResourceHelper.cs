using System.IO;
using System.Reflection;

namespace ZenleZa.Quaralix.ExternalLauncher.Tools
{
    internal static class ResourceHelper
    {
        internal static string ReadResource(string name)
        {
            // Names get the "ZenleZa.Quaralix.Launcher." prefix. A missing resource yields a null
            // stream, on which StreamReader throws.
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ZenleZa.Quaralix.Launcher." + name);
            try
            {
                using (var reader = new StreamReader(stream))
                {
                    // The reader now owns the stream. Clearing the local keeps finally from
                    // disposing it a second time. finally disposes it only if the reader was never
                    // made.
                    stream = null;
                    return reader.ReadToEnd();
                }
            }
            finally
            {
                if (stream != null)
                    stream.Dispose();
            }
        }
    }
}
