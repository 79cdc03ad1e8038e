using System.Runtime.InteropServices;

namespace ZenleZa
{
	/// <summary>
	/// Database sign-in mode of _GT: Windows uses the process account, Mieszana the SQL user and password.
	/// </summary>
	public enum AutentykacjaEnum
	{
		gtaAutentykacjaWindows = 0,
		gtaAutentykacjaMieszana = 1,
	}
}
