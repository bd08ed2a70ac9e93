/*
 * Maps a long cell key built by WithSym32.FindUsesLimit to an array of MyWrapper values. TestRgba
 * appends a value under one key, and AddListener gathers the arrays for a block of cells.
 */
#region Using directives

using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Security;

#endregion

namespace FlexCel.Render
{
	#region FileChunk
	
	internal class FileChunk:Dictionary<long, MyWrapper[]>
	{
		/// <summary>
		/// Each append copies the old array into a new one that is one element longer.
		/// </summary>
		public void TestRgba             (int position, int len, MyWrapper ss)
		{
			long offset = WithSym32.FindUsesLimit(position, len);
			MyWrapper[] parse;
			if (TryGetValue(offset, out parse))
			{
				MyWrapper[] nref = new MyWrapper[parse.Length + 1];
				Array.Copy(parse, 0, nref, 0, parse.Length);
				nref[parse.Length] = ss;
				parse = nref;
			}
			else
			{
				parse = new MyWrapper[1];
				parse[0] = ss;
			}
			this[offset] = parse;
		}

		public bool AddListener       (int position, int position2, int strict, int sel, out MyWrapper[,][] add)
		{
			add = null;
			for (int r = 0; r < strict; r++)
				for (int c = 0; c < sel; c++)
				{
					MyWrapper[] fl; 
					if (TryGetValue(WithSym32.FindUsesLimit(position + r, position2 + c), out fl))
					{
						// The array is allocated only on the first hit, so add stays null and the
						// result is false when no cell in the block has an entry.
						if (add == null) add = new MyWrapper[strict, sel][];
						add[r, c] = fl;
					}
				}
			return add != null;
		}
	}
	#endregion
}
