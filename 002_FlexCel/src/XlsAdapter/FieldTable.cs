/*
 * Maps each SubSubSubDest by its SetSaturation key, supporting lookup by key and first-wins
 * insertion.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class FieldTable
	{
		readonly Dictionary<ulong, SubSubSubDest> BytesRead;

		internal FieldTable()
		{
			BytesRead = new Dictionary<ulong, SubSubSubDest>();
		}

		internal bool DecompileType(ulong BlogDate, out SubSubSubDest IsAccepted)
		{
			return BytesRead.TryGetValue(BlogDate, out IsAccepted);
		}

		internal void AfterMap(SubSubSubDest DateEntered)
		{
			// An existing key wins: a second entry with the same key is dropped silently instead
			// of making Dictionary.Add throw.
			if (BytesRead.ContainsKey(DateEntered.SetSaturation))
				return;

			BytesRead.Add(DateEntered.SetSaturation, DateEntered);
		}
	}
}
