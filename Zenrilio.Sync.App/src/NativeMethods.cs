using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Zenrilio.Sync.App
{
	// ReSharper disable InconsistentNaming
	internal static class NativeMethods
    {
		#region Public Constants
		/// <summary>
		/// Wysyła komunikat do wszystkich okien najwyższego poziomu w systemie.
		/// Funkcja nie zwróci nic do okna, które wysyła PostMessage dla tego parametru (samo siebie).
		/// </summary>
		internal static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);
		#endregion

		#region Public Enums

		/// <summary>
		/// Zwraca zbiór wielkości wyliczenia
		/// Źródło: http://msdn.microsoft.com/en-us/library/aa370130(v=VS.85).aspx
		/// </summary>
		public enum MSI_INSTALLSTATE : Int64
		{
			/// <summary>
			/// Stan komponentu nie jest używany jeśli nie podano ścieżki produktu
			/// </summary>
			INSTALLSTATE_NOTUSED = -7,
			/// <summary>
			/// Dane instalacji są uszkodzone
			/// </summary>
			INSTALLSTATE_BADCONFIG = -6,
			/// <summary>
			/// Instalacja jest niekompletna
			/// </summary>
			INSTALLSTATE_INCOMPLETE = -5,
			/// <summary>
			/// Musi zostać podana ścieżka do źródła produktu
			/// </summary>
			INSTALLSTATE_SOURCEABSENT = -4,
			/// <summary>
			/// Nie jest wystarczająca ilość danych by móc zidentyfikować komponent
			/// </summary>
			INSTALLSTATE_MOREDATA = -3,
			/// <summary>
			/// Nie można zidentyfikować produktu lub komponentu
			/// </summary>
			INSTALLSTATE_INVALIDARG = -2,
			/// <summary>
			/// Komponent nie jest zainstalowany
			/// </summary>
			INSTALLSTATE_UNKNOWN = -1,
			/// <summary>
			/// Zero is a valid state value here, so a caller cannot treat a zero result as "no
			/// state"; it has to be compared against the named members.
			/// </summary>
			INSTALLSTATE_BROKEN = 0,
			INSTALLSTATE_ADVERTISED = 1,
			/// <summary>
			/// REMOVED shares the value 1 with ADVERTISED, so a switch over this enum cannot have
			/// both as labels, and ToString on 1 may give either name.
			/// </summary>
			INSTALLSTATE_REMOVED = 1,
			/// <summary>
			/// Komponent nie jest zainstalowany
			/// </summary>
			INSTALLSTATE_ABSENT = 2,
			/// <summary>
			/// Komponent został zainstalowany lokalnie
			/// </summary>
			INSTALLSTATE_LOCAL = 3,
			/// <summary>
			/// Values 4 and 5 have no description here; compare against these names rather than the
			/// raw numbers.
			/// </summary>
			INSTALLSTATE_SOURCE = 4,
			INSTALLSTATE_DEFAULT = 5
		}
		#endregion

		#region P/Invoke
		/*
		 * Rejestruje nowy komunikat okienny
		 * Parameters:
		 *		message- The message to be registered.
		 * Return Values:
		 * If the message is successfully registered, the return value is a message identifier in the range 0xC000 through 0xFFFF.
		 * If the function fails, the return value is zero. To get extended error information, call GetLastError.
		 */
		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern uint RegisterWindowMessage(string message);

		/*
		 * Umieszcza komunikat w kolejce komunikatów skojarzonej z wątkiem, który go utworzył i powraca bez czekania na jego przetworzenie przez wątek
		 * Returns true if a message was posted. 
		 * Returns false if the function fails. To retrieve extended error information, call the GetLastError function.
		 */
		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		/* 
		 * Szuka GUID- komponentu w systemie.
		 * Parameters:
		 *		szComponent- Identyfikator komponentu.
		 *		szProductBuf- Wskaźnik do buforu do zwrócenia szereg GUID produktu bieżącego komponentu. Ta wielkość
		 * pochodzi do buforu jest określony przez pobieraną wartość GUID pisać szer Buf i należy być co najmniej (39)
		 * znaki, więc wystarczająco duży, aby na nie zakończony wartością null łańcuch znaków w wersji ANSI
		 * (esencjonalny GUID jest sformatowany wielkimi literami, dla przykładu „ {6BC9C5F2-2A48-45D3 -942D-B002C2E3EF04}" reprezentowane
		 * przez „6BC95FF22A4845D3442DB002C2E3EF04 „).
		 * Returns: ERROR_SUCCESS, ERROR_BAD_CONFIGURATION, ERROR_INVALID_PARAMETER
		 * Funkcja udokumentowana jest w Microsoft Platform SDK.
		 */
		[DllImport("MSI.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern uint MsiGetProductCode(string strComponent, StringBuilder sbProductBuf);

		/* 
		 * Szuka ścieżki komponentu w systemie.
		 * Parameters:
		 *		szProduct - wskaźnik do buforu do przechowywania GUID produktu. Jeśli null odpowiadający komponent jest szukany we wszystkich zainstalowanych produktach.
		 *		szComponent - Wartość GUID komponentu.
		 *		sbPath- Bufor, który odbiera ścieżkę pliku, jeśli komponent jest zainstalowany.
		 *		sizeBuf - Wskaźnik do zmiennej, która określa rozmiar bufora dostarczonego przez wywołującego i otrzymuje długość ciągu zwróconego ścieżki, rozmiar ten jest nadal wymagany aby uchwycić składnika ścieżki.
		 * Returns: stan instalacji komponentu (MSI_INSTALLSTATE)
		 */
		[DllImport("MSI.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern uint MsiGetComponentPath(string szProduct, string szComponent, StringBuilder sbPath, ref Int64 sizeBuf);

		/// <summary>
		/// There is no SetLastError here, so when this returns false there is no extended error to
		/// read through Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("shell32.dll")]
		internal static extern bool IsUserAnAdmin();

		/// <summary>
		/// ExactSpelling stops the marshaller from searching for A/W suffixed variants; the name
		/// must match the export exactly.
		/// </summary>
		[DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
		internal static extern IntPtr GetDesktopWindow();
		#endregion
	}
	// ReSharper restore InconsistentNaming
}
