/*
 * COM collection returned by Kontrahent.Telefony and KontrahentJednorazowy.Telefony. Liczba is
 * read-only. Dodaj and Wczytaj return items as IDispatch, typed as object in .NET.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace ZenleZa
{
	// Interface: KhTelefony
	[ComImport]
	[Guid("7F1B0DB5-EF2F-4930-906E-38D58A27F913")]
	[DefaultMember("Element")]
	public interface KhTelefony : _Kolekcja, _GTA, IEnumerable
	{
		// Properties:
		int Liczba
		{
			[DispId(61439)]  // 0x0000EFFF
			get;
		}

		// Methods:
		[DispId(61438)]  // 0x0000EFFE
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object Dodaj([In, Optional, MarshalAs(UnmanagedType.Struct)]
			object Val);
		
		/// <summary>
		/// Dodaj's Val is marked Optional, but Wczytaj's Id has no Optional mark, so Id must always
		/// be passed.
		/// </summary>
		[DispId(61437)]  // 0x0000EFFD
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object Wczytaj([In, MarshalAs(UnmanagedType.Struct)]
			object Id);
	}}
