/*
 * The only member, gtaBrak, equals int.MinValue, the lowest value the underlying int type can
 * hold.
 */
using System.Runtime.InteropServices;

namespace ZenleZa
{
	public enum SlownikEnum
	{
		gtaBrak = -2147483648,
	}}
