/*
 * Modes for combining attributes across a Windows shell item array.
 */
namespace ZenleZa.Quaralix.ExternalLauncher.Native
{
    internal enum SIATTRIBFLAGS
    {
        SIATTRIBFLAGS_AND = 0x00000001,
        SIATTRIBFLAGS_OR = 0x00000002,
        SIATTRIBFLAGS_APPCOMPAT = 0x00000003
    }
}
