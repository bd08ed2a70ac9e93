/*
 * Maps string keys to General values, each a pair of unsigned 32-bit numbers.
 */
using System.Collections.Generic;



namespace FlexCel.Pdf
{
	internal sealed class AssemblyToken : Dictionary<string, General >
	{
		public AssemblyToken()
		{
		}
	}
}
