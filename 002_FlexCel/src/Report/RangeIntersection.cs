/*
 * Classifies how two cell ranges relate: identical, disjoint, Range1 containing Range2, Range2
 * containing Range1, or a partial overlap. The order of the tests matters. Equal ranges also pass
 * both containment tests, so equality is checked first. The overlap result is what remains once
 * the earlier tests fail.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	#region RangeIntersection
	internal static class RangeIntersection
	{
		/// <summary>
		/// Bounds are inclusive. Ranges that share only an edge column, with Range1.Right equal to
		/// Range2.Left, count as overlapping rather than disjoint.
		/// </summary>
		internal static CompileSym Intersect(TXlsCellRange Range1, TXlsCellRange Range2) 
		{
				//  |-----------|		
			//  |     |		
			// |-------|

			if (Range1.Left == Range2.Left && Range1.Top == Range2.Top && Range1.Right == Range2.Right && Range1.Bottom == Range2.Bottom )
				return CompileSym.LineTerminator;

			//  |-----------|		|--------|		
			//          |		         |
			//          |----|		|---|

			if (Range1.Right < Range2.Left || Range1.Left > Range2.Right || Range1.Bottom < Range2.Top || Range1.Top > Range2.Bottom)
				return CompileSym.InvertEffect;
		
			//  |-----------|		
			//      |---|	
			// |-------|
			
			if (Range1.Left <= Range2.Left && Range1.Top <= Range2.Top && Range1.Right >= Range2.Right && Range1.Bottom >= Range2.Bottom )
				return CompileSym.ErrorType;
			
			//  |-----------|		
			// |                   |
			// |-------|
			
			if (Range2.Left <= Range1.Left && Range2.Top <= Range1.Top && Range2.Right >= Range1.Right && Range2.Bottom >= Range1.Bottom)
				return CompileSym.InCall;

			//  |---|      |----|     |------|
			//       |---|		     |-----|
			//      |---|		          |------|
			
			return CompileSym.WritesQueue;
		}
	}
#endregion
}
