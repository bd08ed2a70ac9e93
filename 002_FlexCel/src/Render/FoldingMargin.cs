/*
 * Orders cell ranges by Top and then Left. Built with true, it compares Left first. Ranges with
 * the same top-left corner compare equal.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	class FoldingMargin : IComparer<TXlsCellRange>
	{
		private bool VaryBys;
		public FoldingMargin(bool TopExpression)
		{
			this.VaryBys = TopExpression;
		}
		
		public int Compare(TXlsCellRange MasterTable, TXlsCellRange CorDebug)
		{
			int Value;
			// Compared by rows, Top 2/Left 1 sorts after Top 1/Left 3. Compared by columns first,
			// it sorts before.
			if (VaryBys)
			{
				Value = MasterTable.Left.CompareTo(CorDebug.Left);
				if (Value != 0) return Value;
			}

			Value = MasterTable.Top.CompareTo(CorDebug.Top);
			if (Value != 0) return Value;

			return MasterTable.Left.CompareTo(CorDebug.Left);
		}
	}
}
