/*
 * Three explicit values starting at 1, so a default zero matches no member.
 */
using System.Runtime.InteropServices;

namespace ZenleZa
{
    public enum TelefonTypEnum
    {
        gtaTelefonTypSluzbowy = 1,
        gtaTelefonTypDomowy = 2,
        gtaTelefonTypKomorkowy = 3,
    }
}
