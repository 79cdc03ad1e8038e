/*
 * Wczytaj takes a VARIANT Id and returns IDispatch as object. The two Dodaj methods return
 * Kontrahent and KontrahentJednorazowy interfaces.
 */
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace ZenleZa
{
	// Interface: KontrahenciManager
	[ComImport]
	[Guid("BF0A5F02-A66E-4A56-987E-AF9A8E55725D")]
	public interface KontrahenciManager : _GTA
	{
		// Methods:
		[DispId(61437)]  // 0x0000EFFD
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object Wczytaj([In, MarshalAs(UnmanagedType.Struct)]
			object Id);
		
		/// <summary>
		/// These come back as interface pointers, so they need no cast from object.
		/// </summary>
		[DispId(109)]  // 0x0000006D
		[return: MarshalAs(UnmanagedType.Interface)]
		Kontrahent DodajKontrahenta();
		
		[DispId(110)]  // 0x0000006E
		[return: MarshalAs(UnmanagedType.Interface)]
		KontrahentJednorazowy DodajKontrahentaJednorazowego();
	}}
