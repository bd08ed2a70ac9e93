/*
 * A list of ints initialized as a copy of the given collection.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class MyFlagsEnum : List<int>
	{
		internal MyFlagsEnum(ICollection<int> CompensateId)
			: base(CompensateId)
		{

		}
	}
}
