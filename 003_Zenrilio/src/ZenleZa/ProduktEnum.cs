using System.Runtime.InteropServices;

namespace ZenleZa
{
	[TypeIdentifier("f1e91071-83cc-4766-90ba-e038b005ace5", "InsERT.ProduktEnum")]
	public enum ProduktEnum
	{
		/// <summary>
		/// Numbering starts at 1, so default(ProduktEnum), which is 0, names no member.
		/// </summary>
		gtaProduktSubiekt = 1,
		gtaProduktRachmistrz = 2,
		gtaProduktRewizor = 3,
		gtaProduktGratyfikant = 4,
		gtaProduktMikroGratyfikant = 5,
		gtaProduktGestor = 6,
	}}
