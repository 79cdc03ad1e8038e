/*
 * The values are explicit, 1 to 6. No member is 0, so default(ProduktEnum) matches none of them.
 */
using System.Runtime.InteropServices;

namespace ZenleZa
{
	public enum ProduktEnum
	{
		gtaProduktSubiekt = 1,
		gtaProduktRachmistrz = 2,
		gtaProduktRewizor = 3,
		gtaProduktGratyfikant = 4,
		gtaProduktMikroGratyfikant = 5,
		gtaProduktGestor = 6,
	}}
