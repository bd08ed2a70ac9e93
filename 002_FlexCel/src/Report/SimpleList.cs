using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	///  Orders entities by their top row and then by their left column.
	/// </summary>
	internal class SimpleList : IComparer<TImageSizeMode>
	{
		/// <summary>
		///  Compares two <see cref="TImageSizeMode"/>.
		/// </summary>
		public int Compare(TImageSizeMode x, TImageSizeMode y)
		{
			// Nulls sort before any entity so mixed lists still sort.
			if (x == null)
			{
				if (y == null) return 0;
                return -1;
			}
			
			if (y == null)
                return 1;

            // Top row decides first; left column only breaks ties.
            if (x.MergeLayerDown != y.MergeLayerDown)
                return x.MergeLayerDown.CompareTo(y.MergeLayerDown);

            return x.FilterChain.CompareTo(y.FilterChain);
		}
	}
}
