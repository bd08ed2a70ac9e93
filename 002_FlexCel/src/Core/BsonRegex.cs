/*
 * Summarises a range or an array of numbers around the threshold passed to the constructor. It
 * tracks the count and the largest value below the threshold, the smallest value at or above it,
 * and a count of all numbers. ResetColor reads workbook cells and DoMouseDown reads an in-memory
 * array, and both feed each number to Enumerate, which updates one BreakStatement. GetFakeUser
 * merges two such partial results into the first.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class BsonRegex: TRangeAggregator
	{
		/// <summary>
		/// Threshold that Enumerate splits values around; it is fixed for the life of the instance.
		/// </summary>
		private readonly double IsTrue;
		internal BsonRegex(double Value)
		{
			IsTrue = Value;
		}

		#region ResetColor
		internal override object ResetColor(TFormulaCellContext SpanPoint, string MonroeExPath, int NativeInner, int KeyWidth, int Endsection, int KeywordMap, int SkipReference, int CoreUplab, TEvalState SpecificFactDTO, TEvaluationId FreqTypes)
		{		
			// The six bounds are passed by ref, so the loops below use whatever values
			// SendRunnerPage leaves in them.
			SendRunnerPage(ref  NativeInner, ref KeyWidth, ref Endsection, ref KeywordMap, ref SkipReference, ref CoreUplab);

			BreakStatement p = new BreakStatement();

			for (int c = NativeInner; c <= KeyWidth; c++)
			{
				int rows = SpanPoint.Workbook.GetRowCount(c);
				for (int r = Endsection; r <= SkipReference; r++)
				{
					// Rows past the last used row of this c hold nothing, and r only grows, so the
					// row loop stops here.
					if (r > rows) break;
					if (SpecificFactDTO.BracketRegex && SpanPoint.Workbook.GetRowHidden(c, r)) continue; 
					// Cells are walked from the index for the upper column bound downward. Columns
					// above that bound, or 0, are skipped, and the first column below the lower
					// bound ends the row, which relies on columns falling as n falls.
					for (int n = SpanPoint.Workbook.ColToIndex(c, r, CoreUplab); n > 0; n--)
					{
						int col = SpanPoint.Workbook.ColFromIndex(c, r, n);
						if (col > CoreUplab) continue;
						if (col == 0) continue;

						if (col < KeywordMap) break;
						TCellType type;
						TFlxFormulaErrorValue error;
						double cell = SpanPoint.Workbook.Adjust(c, r, col, n, SpecificFactDTO, FreqTypes, out type, out error);

						// Any value other than Err marks an error cell. It becomes the result
						// unless FormattedText is set, in which case the cell is skipped.
						if (error != TFlxFormulaErrorValue.Err)
						{
							if (!SpecificFactDTO.FormattedText) return error;
							continue;
						}

						if (type != TCellType.Number) continue;
						Enumerate(p, cell);
					}
				}
			}	
			return p;
		}

		/// <summary>
		/// Example with threshold 5 and values 3, 7, 4, 9: EndCol is 4 and NFileIndexHigh is 2 from
		/// the values below, TheAddress is 7 as the smallest above, and LoadedState is 4. A value
		/// equal to 5 would set both EndCol and TheAddress to 5 without adding to NFileIndexHigh.
		/// </summary>
		private void Enumerate(BreakStatement p, double d)
		{
			if (d < IsTrue)
			{
				if (!p.LockedValue || p.EndCol < d) p.EndCol = d;
				p.NFileIndexHigh++;
				p.LockedValue = true;
			}
			else if (d == IsTrue)
			{
				p.EndCol = d;
				p.TheAddress = d;
				p.LockedValue = true;
				p.Manual = true;
			}
			else
			{
				if (!p.Manual || p.TheAddress > d)
				{
					p.TheAddress = d;
					p.Manual = true;
				}
			}
			p.LoadedState++;
		}
		#endregion

		#region GetFakeUser
		/// <summary>
		/// Merges two partial results by mutating and returning the first. An error on either side
		/// wins, and anything that is not a BreakStatement gives #N/A.
		/// </summary>
		internal override object GetFakeUser(object GetTestRunner, object GetTestFinishTime, bool ExtensionInfoDTO)

		{
			if (GetTestRunner is TFlxFormulaErrorValue) return GetTestRunner;
			if (GetTestFinishTime is TFlxFormulaErrorValue) return GetTestFinishTime;

			BreakStatement val = GetTestRunner as BreakStatement;
			if (val == null) return TFlxFormulaErrorValue.ErrNA;
			BreakStatement w = GetTestFinishTime as BreakStatement;
			if (w == null) return TFlxFormulaErrorValue.ErrNA;

			val.LoadedState += w.LoadedState;
			val.NFileIndexHigh += w.NFileIndexHigh;
			// Math.Max is taken only over sides that saw a value below the threshold, so an
			// unset EndCol never enters the merge.
			if (w.LockedValue && (!val.LockedValue || w.EndCol > val.EndCol)) val.EndCol = w.EndCol;
			val.LockedValue |= w.LockedValue;
			// TheAddress is kept as the minimum over the sides whose Manual flag is set; if only
			// the second side has it, its value is copied.
			if (val.Manual)
			{
				if (w.Manual) val.TheAddress = Math.Min(val.TheAddress, w.TheAddress);
			}
			else
			{
				val.Manual = w.Manual;
				val.TheAddress = w.TheAddress;
			}
			return val;
		}
		#endregion

		#region DoMouseDown
		/// <summary>
		/// Entries that are not doubles are ignored, and each double goes through the same
		/// Enumerate as range cells.
		/// </summary>
		internal override object DoMouseDown(object[,] NativeEnvelope)
		{
			BreakStatement ret = new BreakStatement() ;
			for (int r = 0; r < NativeEnvelope.GetLength(0); r++)
			{
				for (int c = 0; c < NativeEnvelope.GetLength(1); c++)
				{
					if (NativeEnvelope[r, c] is double)
					{
						double val = (double)NativeEnvelope[r, c];
						Enumerate(ret, val);
					}
				}
			}
			return ret;
		}
		#endregion
	}
}
