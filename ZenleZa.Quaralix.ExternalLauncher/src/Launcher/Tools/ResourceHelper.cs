using System.IO;
using System.Reflection;

namespace ZenleZa.Quaralix.Launcher.Tools
{
    internal static class ResourceHelper
    {
        internal static string ReadResource(string name)
        {
            // The name is prefixed with the assembly's resource namespace, so callers pass only
            // the part after "ZenleZa.Quaralix.Launcher.".
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream($"ZenleZa.Quaralix.Launcher.{name}"))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
