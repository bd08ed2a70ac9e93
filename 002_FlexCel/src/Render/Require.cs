using FlexCel.Core;
using System.Collections.Generic;
using System;




namespace FlexCel.Render
{
	/// <summary>
	/// Tracks merged cell ranges while rows are written, so cells inside an earlier range can be
	/// detected.
	/// </summary>
	internal class Require
	{
		List<TXlsCellRange> ModalityAffects;

		internal Require()
		{
			ModalityAffects = new List<TXlsCellRange>();
		}

		/// <summary>
		/// Tests if a cell is in any range. If so, returns true and ms is set to the index in the ranges array.
		/// If not, returns false and ms is set to -1.
		/// </summary>
		internal bool GetFiles(int Matches, int writeCol1, out int ms)
		{
			// Searches from the newest range back, so the range added last wins when ranges
			// overlap.
			for (int i = ModalityAffects.Count - 1; i >= 0; i--)
			{
				if (ModalityAffects[i].HasRow(Matches) && ModalityAffects[i].HasCol(writeCol1))
				{
					ms = i;
					return true;
				}
			}
			ms = -1;
			return false;
		}

		/// <summary>
		/// Tests if a cell is in any range.
		/// </summary>
		internal bool BoundLerp(int row, int writeCol)
		{
			int ms;
			return GetFiles(row, writeCol, out ms);
		}

		/// <summary>
		/// The two closing bounds are exclusive, so one is subtracted to store inclusive ones.
		/// </summary>
		internal void TestMinValue(int writeCol1, int writeRow1, int writeRow1CloseTo, int writeCol2CloseTo)
		{
			ModalityAffects.Add(new TXlsCellRange(writeCol1, writeRow1, writeRow1CloseTo - 1, writeCol2CloseTo - 1));
		}

		/// <summary>
		/// Drops ranges that end above the given row, since later rows can no longer fall inside
		/// them.
		/// </summary>
		internal void TraceWriteTest(int writeBase0)
		{
			// Iterates backwards so RemoveAt does not shift entries that are still to be checked.
			for (int i = ModalityAffects.Count - 1; i >= 0; i--)
			{
				TXlsCellRange r = ModalityAffects[i];
				if (r.Bottom < writeBase0)
				{
					ModalityAffects.RemoveAt(i);
				}
			}
		}

		internal TXlsCellRange this[int Type]
		{
			get { return ModalityAffects[Type]; }
		}
	}
}
