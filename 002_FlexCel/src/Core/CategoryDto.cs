/*
 * A serializable list of BoundKind values that compares by contents. Two lists are equal only if
 * they have the same count and equal items at every position, so order matters.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
    [Serializable]
	internal class CategoryDto: List<BoundKind>
	{
		public override bool Equals(object ClosingBracket)
		{
			CategoryDto t = ClosingBracket as CategoryDto;
			if (t == null) return false;

			// Comparing counts first rules out prefixes, so [a] never equals [a, b].
			if (t.Count != Count) return false;
			for (int i = 0; i < Count; i++)
			{
				if (!object.Equals(this[i], t[i])) return false;
			}

			return true;
		}

		/// <summary>
		/// The hash is built from the items, so value-equal lists hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			// Overflow wraps around. For example, an empty list hashes to 0, and one item with
			// hash 5 gives 1*31+5 = 36.
			unchecked
			{
				int Result = Count;
				for (int i = 0; i < Count; i++)
				{
					Result = Result * 31 + (this[i] == null ? 0 : this[i].GetHashCode());
				}
				return Result;
			}
		}
	}
}
