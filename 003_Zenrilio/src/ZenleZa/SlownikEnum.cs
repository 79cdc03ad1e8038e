using System.Runtime.InteropServices;

namespace ZenleZa
{
	[TypeIdentifier("f1e91071-83cc-4766-90ba-e038b005ace5", "InsERT.SlownikEnum")]
	public enum SlownikEnum
	{
		/// <summary>
		/// -2147483648 is int.MinValue, and it is the only member declared.
		/// </summary>
		gtaBrak = -2147483648,
	}}
