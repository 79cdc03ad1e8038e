#pragma warning disable 1591

namespace ZenleZa
{
	// Interface: _GTA (base interface; its members are declared on the derived interfaces)
	public interface _GTA
	{
	}
}
