using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region CircularList Class

	/// <summary>
	/// Compares cell ranges by their top left cell.
	/// </summary>
	internal class CircularList : IComparer<TXlsCellRange>
	{
		bool CompareColumnsFirst;

		/// <summary>
		/// Constructor for <see cref="CircularList"/>
		/// </summary>
		/// <param name="compareColumnsFirst">Compare by column before comparing by row.</param>
		public CircularList(bool compareColumnsFirst)
		{
			CompareColumnsFirst = compareColumnsFirst;
		}

		#region IComparer<TXlsCellRange> Members

		/// <summary>
		/// Comparer.
		/// </summary>
		public int Compare(TXlsCellRange x, TXlsCellRange y)
		{
			// When columns are compared first the final Left comparison repeats work but only runs
			// on equal Left, so the order is column, then row.
			int res;
			if (CompareColumnsFirst)
			{
				res = x.Left.CompareTo(y.Left);
				if (res != 0) return res;
			}

			// Ties on the top row fall back to the left column, giving row-major order by default.
			res = x.Top.CompareTo(y.Top);
			if (res != 0) return res;
			
			return x.Left.CompareTo(y.Left);
		}
		#endregion
	}
	#endregion
}
