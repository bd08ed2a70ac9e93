/*
 * Gives each distinct NewExpr a stable numbered name built from a prefix plus "clip". A repeated
 * key returns the name it was given first, and the list keeps keys in first-seen order.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class ObjChain3
	{
		System.Collections.Generic.Dictionary<NewExpr, int> ClipIndex = new System.Collections.Generic.Dictionary<NewExpr, int>();
		System.Collections.Generic.List<NewExpr> ClipList = new System.Collections.Generic.List<NewExpr>();
		string Prefix;

		internal ObjChain3(string Default)
		{
			// A null prefix is treated as empty.
			if (Default == null) Prefix = "";
			else Prefix = Default;
		}

		#region Public Methods
		internal string UnboundType(NewExpr TagName)
		{
			int i;
			if (ClipIndex.TryGetValue(TagName, out i)) return SortProperties(i);

			ClipList.Add(TagName);
			// Numbers start at 1 because Count is read after Add, while the indexer is 0-based.
			// this[0] is the key named clip01.
			ClipIndex[TagName] = ClipList.Count;
			return SortProperties(ClipList.Count);
		}

		public string SortProperties(int Type)
		{
			// The "00" format pads to two digits. Prefix "p" with 3 gives "pclip03", and 100 gives
			// "pclip100".
			return Prefix + "clip" + Type.ToString("00");
		}
		#endregion

		public int QueryString
		{
			get
			{
				return ClipList.Count;
			}
		}
		public NewExpr this[int index]
		{
			get
			{
				return (NewExpr)ClipList[index];
			}
		}
	}

}
