/*
 * Maps keys to a list index; WriteIndent re-points a key to the first equal item not at the
 * excluded index, or leaves it removed.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.XlsAdapter
{
	internal class ConnegEndpoint : Dictionary<DirtyFlagMap, int>
	{
		internal void WriteIndent(DirtyFlagMap PreRequest, MenuButton PaddingLeft, int LookAhead)
		{
			Remove(PreRequest);
			for (int i = 0; i < PaddingLeft.RestCMD; i = checked(i + 1))
			{
				if (LookAhead != i && PaddingLeft[i].Equals(PreRequest))
				{
					this[PaddingLeft[i]] = i;
					break;
				}
			}
		}
	}
}
