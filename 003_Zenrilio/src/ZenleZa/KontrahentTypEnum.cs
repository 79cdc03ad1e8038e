using System.Runtime.InteropServices;

namespace ZenleZa
{
	/// <summary>
	/// There are no explicit values, so DostOdb is 0, Dostawca 1 and Odbiorca 2. Inserting or
	/// reordering members shifts the values sent over COM.
	/// </summary>
	[TypeIdentifier("f1e91071-83cc-4766-90ba-e038b005ace5", "InsERT.KontrahentTypEnum")]
	public enum KontrahentTypEnum
	{
		gtaKontrahentTypDostOdb,
		gtaKontrahentTypDostawca,
		gtaKontrahentTypOdbiorca,
	}}
