/*
 * Keeps a list of inclusive cell ranges, reports whether a cell lies in any of them, and drops
 * ranges that end above a given row.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class ComboBoxWidget
	{
		private List<TXlsCellRange> Matches;

		internal ComboBoxWidget()
		{
			Matches = new List<TXlsCellRange>();
		}

		#region Public Methods
		internal bool EnumSamples(int Row, int Col, out int Match)
		{
			// Searches newest to oldest, so the most recently added range containing the cell
			// wins, and Match is its list index.
			for (int i = Matches.Count - 1; i >= 0; i--)
			{
				TXlsCellRange xlsr = Matches[i];
				if (xlsr.HasRow(Row) && xlsr.HasCol(Col))
				{
					Match = i;
					return true;
				}
			}
			Match = -1;
			return false;
		}

		internal bool ExistsImpl(int Row, int Col)
		{
			int Match;
			return EnumSamples(Row,Col, out Match);
		}

		internal void InternalLog(int Row1, int Col1, int Row2, int Col2)
		{
			// Row2 and Col2 are exclusive. InternalLog(1,1,3,4) stores rows 1–2 and columns 1–3.
			Matches.Add(new TXlsCellRange(Row1, Col1, Row2 - 1, Col2 - 1));
		}

		internal void GetTableNames(int Row)
		{
			// Iterates backwards so that RemoveAt does not shift entries not yet visited.
			for (int i = Matches.Count - 1; i >= 0; i--)
			{
				TXlsCellRange Range = this[i];
				if (Range.Bottom < Row) Matches.RemoveAt(i);
			}

		}
		#endregion

		internal TXlsCellRange this[int index]
		{
			get
			{
				return Matches[index];
			}
		}
	}

}
