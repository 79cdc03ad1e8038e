/*
 * Holds CLSID strings for COM classes and creates instances of them by CLSID, casting each new
 * object to the interface type the caller asks for.
 */
using System;

namespace ZenleZa.Quaralix.ExternalLauncher.Native
{
    internal static class CLSIDGuid
    {
        internal const string FileOpenDialog = "DC1C5A9C-E88A-4dde-A5A1-60F82A20AEF7";
        internal const string FileSaveDialog = "C0B4E2F3-BA21-4773-8DBA-335EC946EB8B";
        internal const string ShellLink = "00021401-0000-0000-C000-000000000046";

        /// <summary>
        /// Parses the string as a Guid, resolves the registered COM type for it and casts the new
        /// instance to T, so a malformed string throws FormatException.
        /// </summary>
        internal static T CoCreateInstance<T>(String clsid)
        {
            return (T) Activator.CreateInstance(Type.GetTypeFromCLSID(Guid.Parse(clsid)));
        }
    }
}
