/*
 * Declares, for COM interop, a document object with an identifier, header values, payment fields,
 * two status properties, two flag strings, a typed line collection and three parameterless calls.
 * Most values are declared as object and marshalled as VARIANTs, so the host receives the COM type
 * of the .NET value assigned, such as a DateTime, decimal, int or string. Each read-write property
 * gives its getter and setter the same DispId, and COM treats the pair as the get and put halves
 * of one property. Only Pozycje hands back another typed interface; every other member returns a
 * plain value or nothing.
 */
using System;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;

namespace ZenleZa
{
    /// <summary>
    /// COM interop view of one sales document, shared with the host's implementation; the Guid and each
    /// DispId must match the registered type library or late-bound calls reach the wrong member.
    /// </summary>
    [ComImport]
    [DefaultMember("Identyfikator")]
    [Guid("B87D03F2-9801-483C-AF9E-B00C2532226E")]
    public interface SuDokument : _Obiekt, _GTA
    {
        /// <summary>
        /// This property is read-only. With DispId 0 and the DefaultMember attribute it is the
        /// object's default value, so a late-bound read of the document itself yields this
        /// identifier.
        /// </summary>
        object Identyfikator
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// Takes no arguments and returns nothing, so a failure reported by the host can only
        /// surface as an exception thrown from the call.
        /// </summary>
        [DispId(61438)]
        void Zapisz();

        /// <summary>
        /// Like Zapisz, it has no arguments or result, and its DispId must stay distinct from every
        /// other member's.
        /// </summary>
        [DispId(61435)]
        void Zamknij();

        /// <summary>
        /// This is a read-only bool with no MarshalAs, so the default interop conversion from a COM
        /// VARIANT_BOOL applies.
        /// </summary>
        bool MoznaEdytowac
        {
            [DispId(61433)]
            get;
        }

        /// <summary>
        /// Returns the lines as the typed SuPozycje interface (MarshalAs Interface), so callers can
        /// use its indexer and members without casting from object.
        /// </summary>
        SuPozycje Pozycje
        {
            [DispId(101)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The getter and setter share DispId 104. The value is passed as a VARIANT, so assigning
        /// null sends an empty VARIANT rather than a typed value.
        /// </summary>
        object NumerRozszerzenie
        {
            [DispId(104)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(104)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// A DateTime assigned here is marshalled as a VARIANT date; any other .NET type reaches
        /// the host with its own VARIANT type, and the compiler does not check which one is used.
        /// </summary>
        object DataWystawienia
        {
            [DispId(111)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(111)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object DataMagazynowa
        {
            [DispId(113)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(113)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// Typed as object, so the compiler does not check the identifier's type, and only the host
        /// decides at the put call what it accepts.
        /// </summary>
        object KontrahentId
        {
            [DispId(117)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(117)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object LiczonyOdCenNetto
        {
            [DispId(119)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(119)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object WalutaSymbol
        {
            [DispId(121)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(121)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object PoziomCenyId
        {
            [DispId(123)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(123)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// A decimal assigned here travels as a VARIANT decimal unless it is wrapped in a
        /// CurrencyWrapper, which sends it as a VARIANT currency. The same applies to the other
        /// Kwota properties.
        /// </summary>
        object PlatnoscGotowkaKwota
        {
            [DispId(127)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(127)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object PlatnoscKartaId
        {
            [DispId(129)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(129)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object PlatnoscKartaKwota
        {
            [DispId(130)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(130)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object PlatnoscRatyId
        {
            [DispId(131)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(131)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object PlatnoscRatyKwota
        {
            [DispId(132)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(132)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object KategoriaId
        {
            [DispId(140)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(140)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object Podtytul
        {
            [DispId(142)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(142)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object Uwagi
        {
            [DispId(143)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(143)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// StatusDokumentu is an untyped VARIANT, unlike TorrorexStatus at the end of the
        /// interface, which is declared with an enum type.
        /// </summary>
        object StatusDokumentu
        {
            [DispId(156)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(156)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        [DispId(167)]
        void Przelicz();

        /// <summary>
        /// A plain bool with [In] on the setter and no MarshalAs, so both directions use the
        /// default VARIANT_BOOL conversion.
        /// </summary>
        bool AutoPrzeliczanie
        {
            [DispId(168)]
            get;
            [DispId(168)]
            [param: In]
            set;
        }

        /// <summary>
        /// Unlike the VARIANT properties, FlagaNazwa and FlagaKomentarz are marshalled as BSTRs, so
        /// the compiler only lets string values be assigned to them.
        /// </summary>
        string FlagaNazwa
        {
            [DispId(180)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(180)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        string FlagaKomentarz
        {
            [DispId(181)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(181)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Declared apart from the other Kwota properties, at DispId 182, but marshalled the same
        /// way, as a VARIANT.
        /// </summary>
        object PlatnoscPrzelewKwota
        {
            [DispId(182)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(182)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// TorrorexId, TorrorexSymbol and TorrorexData are three separate VARIANT properties on
        /// DispIds 240 to 242, each with its own get and put pair.
        /// </summary>
        object TorrorexId
        {
            [DispId(240)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(240)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object TorrorexSymbol
        {
            [DispId(241)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(241)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object TorrorexData
        {
            [DispId(242)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(242)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object UwagiExt
        {
            [DispId(247)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(247)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// This is the only enum-typed property here. An enum with no MarshalAs crosses COM as its
        /// underlying integer, so the host sees the numeric member value.
        /// </summary>
        StatusZamowieniaTorrorexEnum TorrorexStatus
        {
            [DispId(248)]
            get;
            [DispId(248)]
            [param: In]
            set;
        }
    }
}
