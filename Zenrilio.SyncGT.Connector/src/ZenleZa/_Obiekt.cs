#pragma warning disable 1591

namespace ZenleZa
{
	// Interface: _Obiekt (base interface; its members are declared on the derived interfaces)
	public interface _Obiekt
	{
	}
}
