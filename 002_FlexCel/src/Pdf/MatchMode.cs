using System;
using System.Collections.Generic;
using ExtractNum = System.UIntPtr;

namespace FlexCel.Pdf
{
	/// <summary>
	/// This class just matches a UniToGlyphSubstitution against the given glyph, to say if it is &gt;, &lt; or == to the given value.
	/// </summary>
	internal class MatchMode: IComparer<MenuAuto>
	{
		/// <summary>
		/// Treats each entry as the range from PlWithMeta to Unused; any overlap compares as equal,
		/// so a single-glyph key finds the range that contains it.
		/// </summary>
		public int Compare(MenuAuto CountChanged, MenuAuto IsSane)
		{
			if (CountChanged.Unused < IsSane.PlWithMeta)
				return -1;

			if (IsSane.Unused < CountChanged.PlWithMeta)
				return 1;

			return 0;

		}

		public static MatchMode TheMedia = new MatchMode();
	}
}
