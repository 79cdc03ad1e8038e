/*
 * Declares the COM interface for the line collection that SuDokument.Pozycje returns. Items come
 * back late-bound as IDispatch objects through the DispId 0 indexer, which other .NET languages
 * see as Element. Liczba is a read-only int, and Dodaj and DodajUslugeJednorazowa each return an
 * IDispatch object.
 */
using System;
using System.Collections;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZenleZa
{
    [ComImport]
    [Guid("011AE43E-3AE7-4141-8FC9-E514AB51CDB2")]
    public interface SuPozycje : _Kolekcja, _GTA, IEnumerable
    {
        [IndexerName("Element")]
        object this[[In] int idx]
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        int Liczba
        {
            [DispId(61439)]
            get;
        }

        [DispId(61438)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Dodaj([In][Optional][MarshalAs(UnmanagedType.Struct)] object Val);

        [DispId(165)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object DodajUslugeJednorazowa();
    }
}
