using System.Runtime.InteropServices;

namespace ZenleZa
{
    /// <summary>
    /// Values are fixed by the type library, so they must not be renumbered.
    /// </summary>
    [TypeIdentifier("f1e91071-83cc-4766-90ba-e038b005ace5", "InsERT.TelefonTypEnum")]
    public enum TelefonTypEnum
    {
        gtaTelefonTypSluzbowy = 1,
        gtaTelefonTypDomowy = 2,
        gtaTelefonTypKomorkowy = 3,
    }
}
