/*
 * COM interop interface for a full Kontrahent record, the type that
 * KontrahenciManager.DodajKontrahenta returns. Most fields are VARIANTs exposed as object, a few
 * are typed bool or BSTR string, and KhTelefony entries come from Telefony. With no InterfaceType
 * attribute, the runtime treats the interface as dual and calls vtable slots in declaration order,
 * so reordering members changes which slot each call hits.
 */
using System.Reflection;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace ZenleZa
{
	// Interface: Kontrahent
	[ComImport]
	[Guid("B0AAA426-35E6-4893-B529-16ED0991D875")]
	[DefaultMember("Identyfikator")]
	public interface Kontrahent : _Obiekt, _GTA
	{
		/// <summary>
		/// DispId 0 is the automation default member and matches the DefaultMember attribute, so a
		/// late-bound read of the object itself yields this value. It has no setter, so it cannot
		/// be assigned through this interface.
		/// </summary>
		[DispId(0)]
		object Identyfikator
		{
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		/// <summary>
		/// Zapisz and Zamknij take no arguments and do not use PreserveSig, so any failure reported
		/// by the COM side is raised as an exception.
		/// </summary>
		[DispId(61438)]  // 0x0000EFFE
		void Zapisz();
		
		/// <summary>
		/// Zamknij shares DispId 61435, and Zapisz shares 61438, with the same methods on
		/// KontrahentJednorazowy.
		/// </summary>
		[DispId(61435)]  // 0x0000EFFB
		void Zamknij();

		/// <summary>
		/// MarshalAs Struct passes any boxed .NET value as a VARIANT, with null passed as an empty
		/// one. Getters return whatever type the COM side stored, so callers must check or convert
		/// it.
		/// </summary>
		[DispId(101)]  // 0x00000065
		object Symbol
		{
			[DispId(101)]  // 0x00000065
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(101)]  // 0x00000065
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		/// <summary>
		/// Typ is an untyped VARIANT rather than KontrahentTypEnum, so the compiler does not
		/// restrict what is assigned to it.
		/// </summary>
		[DispId(102)]  // 0x00000066
		object Typ
		{
			[DispId(102)]  // 0x00000066
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(102)]  // 0x00000066
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(103)]  // 0x00000067
		object Nazwa
		{
			[DispId(103)]  // 0x00000067
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(103)]  // 0x00000067
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(104)]  // 0x00000068
		object NazwaPelna
		{
			[DispId(104)]  // 0x00000068
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(104)]  // 0x00000068
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(105)]  // 0x00000069
		object Ulica
		{
			[DispId(105)]  // 0x00000069
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(105)]  // 0x00000069
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(106)]  // 0x0000006A
		object NrDomu
		{
			[DispId(106)]  // 0x0000006A
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(106)]  // 0x0000006A
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(107)]  // 0x0000006B
		object NrLokalu
		{
			[DispId(107)]  // 0x0000006B
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(107)]  // 0x0000006B
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(108)]  // 0x0000006C
		object KodPocztowy
		{
			[DispId(108)]  // 0x0000006C
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(108)]  // 0x0000006C
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(109)]  // 0x0000006D
		object Miejscowosc
		{
			[DispId(109)]  // 0x0000006D
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(109)]  // 0x0000006D
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(110)]  // 0x0000006E
		object Wojewodztwo
		{
			[DispId(110)]  // 0x0000006E
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(110)]  // 0x0000006E
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(111)]  // 0x0000006F
		object Panstwo
		{
			[DispId(111)]  // 0x0000006F
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(111)]  // 0x0000006F
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(112)]  // 0x00000070
		object NIP
		{
			[DispId(112)]  // 0x00000070
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(112)]  // 0x00000070
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		/// <summary>
		/// DispIds need not be contiguous, because each member is dispatched by its own number, so
		/// Email keeps 115 whatever numbers come before it.
		/// </summary>
		[DispId(115)]  // 0x00000073
		object Email
		{
			[DispId(115)]  // 0x00000073
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(115)]  // 0x00000073
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(118)]  // 0x00000076
		object CentrumKart
		{
			[DispId(118)]  // 0x00000076
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(118)]  // 0x00000076
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(119)]  // 0x00000077
		object CentrumRat
		{
			[DispId(119)]  // 0x00000077
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(119)]  // 0x00000077
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		/// <summary>
		/// Telefony has only a getter, and its DispId sits on the accessor alone. Entries are
		/// changed through the returned collection, not by assigning a new one.
		/// </summary>
		KhTelefony Telefony
		{
			[DispId(120)]  // 0x00000078
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(135)]  // 0x00000087
		object CrmZgodaOsobowe
		{
			[DispId(135)]  // 0x00000087
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(135)]  // 0x00000087
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(163)]  // 0x000000A3
		object Uwagi
		{
			[DispId(163)]  // 0x000000A3
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(163)]  // 0x000000A3
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		/// <summary>
		/// Osoba is a plain bool, which COM interop marshals as VARIANT_BOOL by default, unlike the
		/// object-typed fields above.
		/// </summary>
		[DispId(180)]  // 0x000000B4
		bool Osoba
		{
			[DispId(180)]  // 0x000000B4
			get;

			[DispId(180)]  // 0x000000B4
			[param: In]
			set;
		}

		/// <summary>
		/// OsobaImie and OsobaNazwisko are typed strings marshalled as BSTR, so the setter accepts
		/// only strings, and a null string crosses as a null BSTR.
		/// </summary>
		[DispId(181)]  // 0x000000B5
		string OsobaImie
		{
			[DispId(181)]  // 0x000000B5
			[return: MarshalAs(UnmanagedType.BStr)]
			get;

			[DispId(181)]  // 0x000000B5
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(182)]  // 0x000000B6
		string OsobaNazwisko
		{
			[DispId(182)]  // 0x000000B6
			[return: MarshalAs(UnmanagedType.BStr)]
			get;

			[DispId(182)]  // 0x000000B6
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		/// <summary>
		/// AdresDostawy and the AdrDost members that follow it mirror the main address fields under
		/// their own DispIds, 188 to 196.
		/// </summary>
		[DispId(188)]  // 0x000000BC
		object AdresDostawy
		{
			[DispId(188)]  // 0x000000BC
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(188)]  // 0x000000BC
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(189)]  // 0x000000BD
		object AdrDostNazwa
		{
			[DispId(189)]  // 0x000000BD
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(189)]  // 0x000000BD
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(190)]  // 0x000000BE
		object AdrDostUlica
		{
			[DispId(190)]  // 0x000000BE
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(190)]  // 0x000000BE
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(191)]  // 0x000000BF
		object AdrDostNrDomu
		{
			[DispId(191)]  // 0x000000BF
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(191)]  // 0x000000BF
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(192)]  // 0x000000C0
		object AdrDostNrLokalu
		{
			[DispId(192)]  // 0x000000C0
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(192)]  // 0x000000C0
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(193)]  // 0x000000C1
		object AdrDostKodPocztowy
		{
			[DispId(193)]  // 0x000000C1
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(193)]  // 0x000000C1
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(194)]  // 0x000000C2
		object AdrDostMiejscowosc
		{
			[DispId(194)]  // 0x000000C2
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(194)]  // 0x000000C2
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(195)]  // 0x000000C3
		object AdrDostWojewodztwo
		{
			[DispId(195)]  // 0x000000C3
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(195)]  // 0x000000C3
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(196)]  // 0x000000C4
		object AdrDostPanstwo
		{
			[DispId(196)]  // 0x000000C4
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(196)]  // 0x000000C4
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		/// <summary>
		/// PowielNIPBezUI and PowielPESELBezUI are bool flags at DispIds 207 and 213.
		/// KontrahentJednorazowy declares members with the same names at 115 and 114.
		/// </summary>
		[DispId(207)]  // 0x000000CF
		bool PowielNIPBezUI
		{
			[DispId(207)]  // 0x000000CF
			get;

			[DispId(207)]  // 0x000000CF
			[param: In]
			set;
		}

		[DispId(213)]  // 0x000000D5
		bool PowielPESELBezUI
		{
			[DispId(213)]  // 0x000000D5
			get;

			[DispId(213)]  // 0x000000D5
			[param: In]
			set;
		}

		/// <summary>
		/// ZgodaNewsletterTorrorex, at DispId 225, holds the last slot in declaration order. New
		/// members go after it to keep the earlier vtable slots in place.
		/// </summary>
		[DispId(225)]  // 0x000000E1
		object ZgodaNewsletterTorrorex
		{
			[DispId(225)]  // 0x000000E1
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(225)]  // 0x000000E1
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}
	}}
