#pragma warning disable 1591

namespace ZenleZa
{
	// Interface: _Kolekcja (base interface; its members are declared on the derived interfaces)
	public interface _Kolekcja
	{
	}
}
