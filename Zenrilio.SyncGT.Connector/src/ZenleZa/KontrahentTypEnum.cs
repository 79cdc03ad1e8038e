/*
 * The values are implicit: gtaKontrahentTypDostOdb is 0, gtaKontrahentTypDostawca 1 and
 * gtaKontrahentTypOdbiorca 2, so reordering the members changes them.
 */
using System.Runtime.InteropServices;

namespace ZenleZa
{
	public enum KontrahentTypEnum
	{
		gtaKontrahentTypDostOdb,
		gtaKontrahentTypDostawca,
		gtaKontrahentTypOdbiorca,
	}}
