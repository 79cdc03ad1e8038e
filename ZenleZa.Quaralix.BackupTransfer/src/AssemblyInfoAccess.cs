using System.Reflection;

namespace ZenleZa.Quaralix.BackupTransfer
{
    internal static class AssemblyInfoAccess
    {
        /// <summary>
        /// The assembly's file version, e.g. "1.0.0.0".
        /// </summary>
        internal static string FileVersionString
        {
            get
            {
                // Returns an empty string, not null, when the assembly has no
                // AssemblyFileVersionAttribute.
                var attribute = (AssemblyFileVersionAttribute)typeof(AssemblyInfoAccess).Assembly.GetCustomAttribute(typeof(AssemblyFileVersionAttribute));
                return attribute == null ? "" : attribute.Version;
            }
        }
    }
}
