/*
 * A list of THtmlTag values carrying two flags; StateUpdated copies the entries into a new array.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal sealed class FormatGroup: List<THtmlTag>
	{
		internal bool Poly1Idx;
		internal bool CellSize;

		internal THtmlTag[] StateUpdated()
		{
			return ToArray();
		}

	}
}
