/*
 * COM interop interface for a KhTelefon record. Rodzaj, Nazwa, Numer and Podstawowy are VARIANTs
 * exposed as object. Each getter and setter repeats its property's DispId, so both reach the same
 * automation member.
 */
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace ZenleZa
{
	// Interface: KhTelefon
	[ComImport]
	[Guid("68D70EB2-D94C-4715-87CB-DA792FC2344D")]
	public interface KhTelefon : _GTA
	{
		// Properties:
		[DispId(100)]  // 0x00000064
		object Rodzaj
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
		object Nazwa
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
		object Numer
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
		object Podstawowy
		{
			[DispId(103)]  // 0x00000067
			[return: MarshalAs(UnmanagedType.Struct)]
			get;

			[DispId(103)]  // 0x00000067
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		/// <summary>
		/// Usun takes no arguments and returns nothing. It does not use PreserveSig, so a failing
		/// HRESULT reaches .NET as an exception.
		/// </summary>
		[DispId(104)]  // 0x00000068
		void Usun();

		/// <summary>
		/// Typ is typed as TelefonTypEnum and has no MarshalAs, so it crosses as the enum's integer
		/// value rather than as a VARIANT.
		/// </summary>
		[DispId(105)]  // 0x00000069
		TelefonTypEnum Typ
		{
			[DispId(105)]  // 0x00000069
			get;

			[DispId(105)]  // 0x00000069
			[param: In]
			set;
		}
	}}
