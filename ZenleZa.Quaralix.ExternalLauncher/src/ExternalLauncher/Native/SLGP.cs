/*
 * Bit flags choosing which path form a shell link GetPath returns.
 */
using System;

namespace ZenleZa.Quaralix.ExternalLauncher.Native
{
    [Flags]
    internal enum SLGP
    {
        SHORTPATH = 0x1,
        UNCPRIORITY = 0x2,
        RAWPATH = 0x4
    }
}
