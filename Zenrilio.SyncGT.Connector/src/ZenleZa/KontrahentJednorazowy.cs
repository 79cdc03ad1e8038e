/*
 * COM interop interface for a KontrahentJednorazowy record, the type that
 * KontrahenciManager.DodajKontrahentaJednorazowego returns. It shares Identyfikator, Zapisz,
 * Zamknij, the VARIANT address fields, NIP, Email and Telefony with Kontrahent. It declares none
 * of Symbol, Typ, the Osoba fields or the delivery-address fields. As in Kontrahent, each accessor
 * repeats its property's DispId, and member order sets the vtable slots.
 */
using System.Reflection;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace ZenleZa
{
	// Interface: KontrahentJednorazowy
	[ComImport]
	[Guid("205761F0-7B2C-422C-A7CD-865607D4E1A3")]
	[DefaultMember("Identyfikator")]
	public interface KontrahentJednorazowy : _Obiekt, _GTA
	{
		/// <summary>
		/// As in Kontrahent, DispId 0 together with DefaultMember makes Identyfikator the read-only
		/// default value of the object.
		/// </summary>
		[DispId(0)]
		object Identyfikator
		{
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		[DispId(61438)]  // 0x0000EFFE
		void Zapisz();
		
		[DispId(61435)]  // 0x0000EFFB
		void Zamknij();

		/// <summary>
		/// Members with the same names carry different DispIds than in Kontrahent: Nazwa is 100
		/// here but 103 there. Late-bound code must therefore resolve names per interface rather
		/// than reuse one DispId table.
		/// </summary>
		[DispId(100)]  // 0x00000064
		object Nazwa
		{
			[DispId(100)]  // 0x00000064
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(100)]  // 0x00000064
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(101)]  // 0x00000065
		object NazwaPelna
		{
			[DispId(101)]  // 0x00000065
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(101)]  // 0x00000065
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(102)]  // 0x00000066
		object Ulica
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
		object NrDomu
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
		object NrLokalu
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
		object KodPocztowy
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
		object Miejscowosc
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
		object Wojewodztwo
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
		object Panstwo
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
		object NIP
		{
			[DispId(109)]  // 0x0000006D
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(109)]  // 0x0000006D
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		/// <summary>
		/// Telefony returns the same KhTelefony collection type as Kontrahent.Telefony, here under
		/// DispId 112 instead of 120.
		/// </summary>
		[DispId(112)]  // 0x00000070
		KhTelefony Telefony
		{
			[DispId(112)]  // 0x00000070
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// The two Powiel flags come in the opposite order to Kontrahent, with PESEL first at 114,
		/// so each interface's declaration order must be kept on its own.
		/// </summary>
		[DispId(114)]  // 0x00000072
		bool PowielPESELBezUI
		{
			[DispId(114)]  // 0x00000072
			get;

			[DispId(114)]  // 0x00000072
			[param: In]
			set;
		}

		[DispId(115)]  // 0x00000073
		bool PowielNIPBezUI
		{
			[DispId(115)]  // 0x00000073
			get;

			[DispId(115)]  // 0x00000073
			[param: In]
			set;
		}

		/// <summary>
		/// Email sits at DispId 119 here and 115 in Kontrahent.
		/// </summary>
		[DispId(119)]  // 0x00000077
		object Email
		{
			[DispId(119)]  // 0x00000077
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(119)]  // 0x00000077
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}
	}}
