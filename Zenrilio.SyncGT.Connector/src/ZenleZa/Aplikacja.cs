#pragma warning disable 1591

namespace ZenleZa
{
	// Interface: Aplikacja (the running host application returned by _GT.Uruchom; only the members called)
	public interface Aplikacja : _GTA
	{
		// The warehouse that new documents are issued in.
		object MagazynId { get; set; }

		SuDokumentyManager SuDokumentyManager { get; }

		KontrahenciManager KontrahenciManager { get; }

		// Ends the session started by Uruchom.
		void Zakoncz();
	}
}
