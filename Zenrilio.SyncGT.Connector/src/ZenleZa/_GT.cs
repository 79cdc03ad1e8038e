/*
 * Declares a COM interface with read-write settings and one call. Produkt and Autentykacja are
 * enums, and Serwer, Baza, Uzytkownik, UzytkownikHaslo, Operator and OperatorHaslo are BSTR
 * strings. Uruchom returns the typed Aplikacja interface. Each getter and setter pair shares one
 * DispId.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

namespace ZenleZa
{
    [ComImport]
    [Guid("A60CB276-B0FB-498E-8885-33B01B4525E9")]
    public interface _GT
    {
        ProduktEnum Produkt
        {
            [DispId(3)]
            get;
            [DispId(3)]
            [param: In]
            set;
        }

        string Serwer
        {
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(4)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        string Baza
        {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(5)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        string Uzytkownik
        {
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(6)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        string UzytkownikHaslo
        {
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(7)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        string Operator
        {
            [DispId(8)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(8)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        string OperatorHaslo
        {
            [DispId(9)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(9)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Like Produkt, this enum property crosses COM as its underlying integer value.
        /// </summary>
        AutentykacjaEnum Autentykacja
        {
            [DispId(11)]
            get;
            [DispId(11)]
            [param: In]
            set;
        }

        /// <summary>
        /// Both int arguments default to 0, so Uruchom() passes 0 and 0. These defaults are C#
        /// optional values compiled into each call site, not values read from the host.
        /// </summary>
        [DispId(12)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Aplikacja Uruchom([In] int TypDopasowania = 0, [In] int TypUruchomienia = 0);
    }
}
