/*
 * Ten explicit consecutive values, 0 to 9, so a status can be compared or stored as its integer.
 */
using System.Runtime.InteropServices;

namespace ZenleZa
{
	public enum StatusZamowieniaTorrorexEnum
	{
		/// <summary>
		/// Because Brak is 0, an unset field or default(StatusZamowieniaTorrorexEnum) reads as
		/// Brak.
		/// </summary>
		gtaStatusZamowieniaTorrorexBrak = 0,
		gtaStatusZamowieniaTorrorexOczekujace = 1,
		gtaStatusZamowieniaTorrorexPotwierdzone = 2,
		gtaStatusZamowieniaTorrorexWRealizacji = 3,
		gtaStatusZamowieniaTorrorexWyslane = 4,
		gtaStatusZamowieniaTorrorexGotoweDoOdbioru = 5,
		gtaStatusZamowieniaTorrorexZakonczone = 6,
		gtaStatusZamowieniaTorrorexZakonczoneZUwaga = 7,
		gtaStatusZamowieniaTorrorexAnulowane = 8,
		gtaStatusZamowieniaTorrorexZwrocone = 9,
	}
}
