/*
 * Maps integer indexes to MTA2STA entries, returns null for an absent index instead of throwing,
 * and keeps the largest index added in Counter.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class ChainImported : Dictionary<int, MTA2STA>
	{
		internal MTA2STA this[int index] 
		{ 
			get
			{
                MTA2STA val;
                if (!TryGetValue(index, out val)) return null; 
                return val;
			}
		}

		internal int Counter;
		internal void GetNewEnum(int index, MTA2STA info)
		{
			// Counter starts at 0, so only a larger positive index raises it; Add throws on a
			// duplicate index.
			if (index > Counter) Counter = index;
			Add(index, info);
		}

	}
}
