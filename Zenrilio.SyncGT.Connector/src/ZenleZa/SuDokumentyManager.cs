using System;
using System.Runtime;
using System.Runtime.InteropServices;

namespace ZenleZa
{
    /// <summary>
    /// Entry point for sales documents, an interop interface like the document interface.
    /// </summary>
    [ComImport]
    [Guid("D0253C29-C18B-466C-91FC-B0D29BF38ADB")]
    public interface SuDokumentyManager : _GTA
    {
        /// <summary>
        /// Returns a late-bound IDispatch, so the caller must cast the result to SuDokument before
        /// using it.
        /// </summary>
        [DispId(61437)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Wczytaj([In][MarshalAs(UnmanagedType.Struct)] object Id);

        [DispId(123)]
        [return: MarshalAs(UnmanagedType.Interface)]
        SuDokument DodajZK();
    }
}
