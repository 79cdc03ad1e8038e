/*
 * Windows PROPERTYKEY interop layout: a format GUID and numeric property ID, four-byte packed.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenleZa.Quaralix.ExternalLauncher.Native
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct PROPERTYKEY
    {
        internal Guid fmtid;
        internal uint pid;
    }
}
