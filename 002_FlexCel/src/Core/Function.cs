/*
 * Implements horizontal lookups over one row, either of cells read from an ExcelFile or of the
 * first row of an in-memory object[,]. The linear searches (EvaluateList, IsConventional) test
 * each position for an exact match, while NewCombGuid keeps a fallback candidate. The binary
 * searches (TryAppend/FindAndModify, TestMerge/OrderMembers) bisect the row and recurse into both
 * halves when a cell cannot be compared. A found position goes through a caller-supplied delegate
 * (VaryByPolicies for sheet cells, LeftShift for arrays) that turns it into the result; the
 * overrides pick the search mode, error value and delegate.
 */
using System;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1591
namespace FlexCel.Core
{
	#region Functions
	internal class Function: ClassWithTitle
	{
		/// <summary>
		/// Compared with the error reported by NotFound.ReplaceNumber; the comparison result is
		/// used only when the two are equal, otherwise the cell counts as not comparable.
		/// </summary>
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		#region List and scalar functions
		internal Function(int isInNativeCode, OAuthProvider lastFinished, TrampolineSym lookAhead)
			: base(isInNativeCode, lastFinished, lookAhead)
		{
		}


		/// <summary>
		/// Reads the result cell for the row index found by a search, or returns ErrRef when the
		/// computed column passes lookRow.
		/// </summary>
		[return: SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "FlexCel.Core.TFormulaValue")]
		[return: Alias("TFormulaValue")]
		private static object VaryByPolicies(ExcelFile xls, int row1, int col1, int lookRow, int valOffset, TEvalState BranchesSample, CodeTimer CodeTimer, int index)
		{
			// The target column is valOffset + col1 - 1, so offset 1 selects col1 itself; col1 = 3
			// and valOffset = 2 give column 4, which with lookRow = 3 yields ErrRef.
			if (valOffset + col1 - 1 > lookRow) return TFlxFormulaErrorValue.ErrRef;
			return xls.Adjust(row1, valOffset + col1 - 1, index, -1, BranchesSample, CodeTimer);
		}

		/// <summary>
		/// rowOffset is 1-based and is checked against the row count, giving ErrRef outside
		/// 1..rows; colOffset is the 0-based position from the search and is not checked.
		/// </summary>
		public static object LeftShift(object[,] lookupRange, int rowOffset, int colOffset)
		{
			if (rowOffset - 1 >= lookupRange.GetLength(0) || rowOffset - 1 < 0) return TFlxFormulaErrorValue.ErrRef;
			return lookupRange[rowOffset - 1, colOffset];
		}

		/// <summary>
		/// Forward linear search in IsInitialized mode over sheet cells, giving ErrNA when nothing
		/// matches; lookCol becomes the VaryByPolicies limit and offsetType its offset.
		/// </summary>
		protected override object GetBounds(ExcelFile xls, int addr1Row, int addr1Col, int lookRow, int lookCol,
			int refOffset, object lookupvalue, int offsetType,  TEvalState BranchesSample, CodeTimer CodeTimer)
		{
			return EvaluateList(xls, addr1Row, addr1Col, lookRow, lookCol,
				refOffset, lookupvalue, BranchesSample, CodeTimer, false, ChannelID.IsInitialized, TFlxFormulaErrorValue.ErrNA, index => VaryByPolicies( xls,  addr1Row,  addr1Col,  lookCol,  offsetType, BranchesSample, CodeTimer,  index));
		}



		public static object EvaluateList(ExcelFile xls, int SheetIndex, int RowOrigin, int col1, int row2, int col2, object lookupValue, TEvalState BranchesSample, CodeTimer CodeTimer, bool reverse, ChannelID SearchType,
			object ifNotFound, Func<int, object> GetRowColOffset)
		{
			// The lookup value and every cell go through BeforeSelf with the same 1904 setting, so
			// both sides of each comparison are treated alike.
			object firstValue = NotFound.BeforeSelf(lookupValue, xls.OptionsDates1904);

			int maxSearchRow = 0;
			int maxSearchCol = 0;
			// TheActionName may rewrite the bounds by reference, so the adjusted values are what
			// the loop uses.
			NotFound.TheActionName(ref maxSearchRow, ref maxSearchCol, ref RowOrigin, ref col1, ref row2, ref col2);

			// ColToIndex maps columns to positions among the row's stored cells; the loop walks
			// only those positions and handles empty gaps between them separately.
			int colSel = xls.ColToIndex(SheetIndex, RowOrigin, col1);
			int nextColSel = xls.ColToIndex(SheetIndex, RowOrigin, col2);
			// In reverse, seek runs from nextColSel down to the decremented colSel, covering one
			// more stored position at the low end.
			if (reverse) colSel--;

			object exactMatch = null;
			int exactMatchNum = -1;
			bool exactMatchDone = false;
			// Starts just outside the range, so a first stored cell that is not next to the
			// boundary is seen as a gap: forward with col1 = 2 and a first cell at 5 gives
			// nextIndex 2, and empty column 2 is tested.
			int prevIndex = reverse ? col2 + 1 : col1 - 1;

			for (int i = colSel; i <= nextColSel; i++)
			{
				int seek = reverse ? (colSel + nextColSel - i) : i;

				int rangeCol = xls.ColFromIndex(SheetIndex, RowOrigin, seek);
				int nextIndex = reverse ? prevIndex - 1 : prevIndex + 1;

				//If rangeCol is 0 or not next to the previous column, there are empty cells in between.
				if (rangeCol == 0 || rangeCol != nextIndex)
				{
					if (reverse)
					{
						int emptyCol = rangeCol < nextIndex ? nextIndex : rangeCol;
						if (emptyCol < col1) break;
						if (emptyCol > col2) continue;
					}
					else
					{
						// Going forward, a stored column beyond the expected one means the first
						// empty column is nextIndex.
						int emptyCol = rangeCol == 0 || rangeCol > nextIndex ? nextIndex : rangeCol;
						if (emptyCol < col1) continue;
						if (emptyCol > col2) break;
					}

					//All empty cells have the same value, so one of them is enough.
					if (!exactMatchDone)
					{
						// The empty cell read is the column just after the previous stored cell.
						object res = NotFound.BeforeSelf(xls.Adjust(SheetIndex, RowOrigin, nextIndex, -1, BranchesSample, CodeTimer), xls.OptionsDates1904);
						if (TestBsonArray(res, firstValue, SearchType == ChannelID.IsInitialized)) return GetRowColOffset(nextIndex);
						exactMatch = NewCombGuid(SearchType, exactMatch, res, firstValue, ref exactMatchNum, nextIndex);

						// Only a null read marks empty cells as done; while reads return non-null,
						// each later gap is tested again.
						exactMatchDone = (res == null);
					}

					// Position 0 has no stored cell to read, so the walk moves on.
					if (rangeCol == 0)  continue;
				}

				// Updated before the bounds checks so gaps are always measured from the last
				// stored cell, even one outside the range.
				prevIndex = rangeCol;
				if (reverse)
				{
					if (rangeCol > col2) continue;
					if (rangeCol < col1) break;
				}
				else
				{
					if (rangeCol < col1) continue;
					if (rangeCol > col2) break;
				}


				object val = NotFound.BeforeSelf(xls.Adjust(SheetIndex, RowOrigin, rangeCol, seek, BranchesSample, CodeTimer), xls.OptionsDates1904);
				if (TestBsonArray(val, firstValue, SearchType == ChannelID.IsInitialized)) return GetRowColOffset(rangeCol);

				exactMatch = NewCombGuid(SearchType, exactMatch, val, firstValue, ref exactMatchNum, rangeCol);
			}

			// Without an exact match, only TextContent and TrackingList accept the candidate
			// recorded by NewCombGuid.
			if (exactMatchNum != -1 && (SearchType == ChannelID.TextContent || SearchType == ChannelID.TrackingList))
				return GetRowColOffset(exactMatchNum);

			return ifNotFound;
		}

	

		protected override object EmitCode(object[,] lookupRange, object lookupvalue, int offset, bool dates1904)
		{
			return IsConventional(lookupRange, lookupvalue, dates1904, false, ChannelID.IsInitialized, TFlxFormulaErrorValue.ErrNA, index => LeftShift(lookupRange, offset, index));
		}

		public static object IsConventional(object[,] lookupRange, object lookupValue, bool dates1904, bool reverse, ChannelID SearchType, object ifNotFound, Func<int, object> GetRowCol)
		{
			object firstValue = NotFound.BeforeSelf(lookupValue, dates1904);
			// nextIndex is the column count of the array.
			int nextIndex = lookupRange.GetLength(1);

			object exactMatch = null;
			int exactMatchNum = -1;
			for (int i = 0; i < nextIndex; i++)
			{
				// With 5 columns in reverse, i = 0 reads column 4 and i = 4 reads column 0.
				int seek = reverse ? (nextIndex - i - 1) : i;

				object val = NotFound.BeforeSelf(lookupRange[0, seek], dates1904);
				if (TestBsonArray(val, firstValue, SearchType == ChannelID.IsInitialized)) return GetRowCol(seek);

				exactMatch = NewCombGuid(SearchType, exactMatch, val, firstValue, ref exactMatchNum, seek);
			}
			if (exactMatchNum != -1 && (SearchType == ChannelID.TextContent || SearchType == ChannelID.TrackingList))
				return GetRowCol(exactMatchNum);

			return ifNotFound;
		}
		/// <summary>
		/// Forward approximate binary search in TrackingList mode over sheet cells, giving ErrNA
		/// when not found.
		/// </summary>
		protected override object DoMaxima(ExcelFile xls, int row1, int col1, int lookRow, int lookCol, int refOffset, object lookupvalue, int offsetType, TEvalState BranchesSample, CodeTimer CodeTimer)
		{
			return TryAppend(xls, row1, col1, lookRow, lookCol, refOffset, lookupvalue, BranchesSample, CodeTimer, reverse: false, approximate: true, SearchType: ChannelID.TrackingList, ifNotFound: TFlxFormulaErrorValue.ErrNA, index => VaryByPolicies( xls,  row1,  col1,  lookCol,  offsetType, BranchesSample, CodeTimer,  index));
		}

		public static object TryAppend(ExcelFile xls, int SheetIndex, int RowOrigin, int col1, int row2, int col2, object lookupValue, TEvalState BranchesSample, CodeTimer CodeTimer, bool reverse, bool approximate, ChannelID SearchType,
			object ifNotFound, Func<int, object> GetRowColOffset)
		{
			// The binary search does not support IsInitialized mode and answers ErrValue.
			if (SearchType == ChannelID.IsInitialized) return TFlxFormulaErrorValue.ErrValue;
			object firstValue = NotFound.BeforeSelf(lookupValue, xls.OptionsDates1904);
			int maxSearchRow = 0;
			int maxSearchCol = 0;
			NotFound.TheActionName(ref maxSearchRow, ref maxSearchCol, ref RowOrigin, ref col1, ref row2, ref col2);

			// col1 and col2 are also passed as colMin and colMax so recursive sub-searches keep
			// the full bounds for extending runs and the final range check.
			return FindAndModify(xls, SheetIndex, RowOrigin, col1, row2, col2, firstValue, BranchesSample, CodeTimer, reverse, approximate, SearchType, ifNotFound, out bool foundInRange, GetRowColOffset, col1, col2);
		}

		/// <summary>
		/// Bisects the half-open span [rangeStart, rangeEnd) of offsets from col1.
		/// </summary>
		private static object FindAndModify(ExcelFile xls, int SheetIndex, int RowOrigin, int col1, int row2, int col2, object searchValue, TEvalState BranchesSample, CodeTimer CodeTimer, bool reverse, bool approximate, ChannelID SearchType,
			object notFoundValue, out bool foundInRange, Func<int, object> GetRowColOffset, int colMin, int colMax)

		{
			int rangeLen = col2 - col1 + 1;
			int rangeStart = 0;
			int rangeEnd = rangeLen;

			//Regular binary search for the range.
			while (rangeStart < rangeEnd)
			{
				int pos = (rangeStart + rangeEnd) / 2;

				object val = xls.Adjust(SheetIndex, RowOrigin, col1 + pos, -1, BranchesSample, CodeTimer);

				TFlxFormulaErrorValue error = TFlxFormulaErrorValue.ErrNA;
				// A null cell leaves error at ErrNA, so empty cells take the both-halves branch
				// instead of comparing as 0.
				int num = val == null ? 0 : NotFound.ReplaceNumber(NotFound.BeforeSelf(val, xls.OptionsDates1904), searchValue, out error);

				if (error == NoError)
				{
					// Negating the comparison lets the same bisection search a row sorted the
					// other way.
					if (reverse) num = -num;
					if (num < 0) rangeStart = pos + 1;
					else if (num == 0)
					{
						foundInRange = true;
						// On a hit, CompileFormat moves to the end of the run of equal values.
						return GetRowColOffset(CompileFormat(searchValue, xls,  SheetIndex,  RowOrigin, colMin,  colMax,  col1 + pos, approximate || reverse, BranchesSample, CodeTimer));
					}
					else rangeEnd = pos;
				}
				else //can't compare with this cell. Search both halves.
				{
					// The upper half is searched first and its result is kept whenever its final
					// position lies in range; otherwise the lower half, which excludes pos, is
					// searched.
					object lastBlock = FindAndModify(xls, SheetIndex, RowOrigin, col1 + pos + 1, row2, col2, searchValue, BranchesSample, CodeTimer, reverse, approximate, SearchType, notFoundValue, out bool lastBlockFoundInRange, GetRowColOffset, colMin, colMax);
					foundInRange = lastBlockFoundInRange;
					if (lastBlockFoundInRange) return lastBlock;

					return FindAndModify(xls, SheetIndex, RowOrigin, col1, row2, col1 + pos - 1, searchValue, BranchesSample, CodeTimer, reverse, approximate, SearchType, notFoundValue, out foundInRange, GetRowColOffset, colMin, colMax);
				}
			}

			// The default mode accepts only an exact hit.
			if (SearchType == default(ChannelID))
			{
				foundInRange = false;
				return notFoundValue;
			}

			// rangeStart is the insertion point; stepping back one selects the largest value not
			// above the search value. For 1, 3, 5 searching 4, rangeStart ends at 2 and becomes 1,
			// the cell holding 3.
			if (SearchType == ChannelID.TrackingList && !reverse || SearchType == ChannelID.TextContent & reverse) --rangeStart;

			// Stepping back from 0 gives -1, which is out of range.
			foundInRange = rangeStart >= 0 && col1 + rangeStart <= colMax;

			if (foundInRange)
			{
				object val = xls.Adjust(SheetIndex, RowOrigin, col1 + rangeStart, -1, BranchesSample, CodeTimer);
				// Besides AsFound, a null cell is accepted for non-approximate TextContent.
				if (NotFound.AsFound(val, searchValue) || (val == null && !approximate && SearchType == ChannelID.TextContent)) 
					return GetRowColOffset(col1 + rangeStart);
			}
			return notFoundValue;
		}


		/// <summary>
		/// Walks from a matching column toward colMax when maxForward, else toward colMin, skipping
		/// nulls and errors, and returns the last column that still matches. For 2, 2, empty, 2, 3
		/// searching 2 from the first cell going forward, it returns the fourth column.
		/// </summary>
		private static int CompileFormat(object searchValue, ExcelFile xls, int SheetIndex, int RowOrigin, int colMin, int colMax, int col, bool maxForward, TEvalState BranchesSample, CodeTimer CodeTimer)
		{
			if (maxForward)
			{
				int ret = col;
				while (col < colMax)
				{
					col++;
					object val = xls.Adjust(SheetIndex, RowOrigin, col, -1, BranchesSample, CodeTimer);
					if (val == null || val is TFlxFormulaErrorValue) continue;
					if (!TestBsonArray(val, searchValue, false)) return ret;
					ret = col;
				}
				return ret;
			}
			else
			{
				int ret = col;
				while (col > colMin)
				{
					col--;
					object val = xls.Adjust(SheetIndex, RowOrigin, col, -1, BranchesSample, CodeTimer);
					if (val == null || val is TFlxFormulaErrorValue) continue;
					if (!TestBsonArray(val, searchValue, false)) return ret;
					ret = col;
				}
				return ret;
			}
		}

		/// <summary>
		/// Array version of DoMaxima: forward approximate binary search in TrackingList mode, ErrNA
		/// when not found.
		/// </summary>
		protected override object ObtainLock(object[,] lookupRange, object lookupvalue, int offset, bool dates1904)
		{
			return TestMerge(lookupRange, lookupvalue, dates1904, false, true, ChannelID.TrackingList, TFlxFormulaErrorValue.ErrNA, index => LeftShift(lookupRange, offset, index));
		}
	
	
		public static object TestMerge(object[,] lookupRange, object lookupValue, bool dates1904, bool reverse, bool approximate, ChannelID SearchType, object ifNotFound, Func<int, object> GetRowCol)
		{
			if (SearchType == ChannelID.IsInitialized) return TFlxFormulaErrorValue.ErrValue;
			object firstValue = NotFound.BeforeSelf(lookupValue, dates1904);
			int nlo = 0;
			int nhi = lookupRange.GetLength(1);

			return OrderMembers(lookupRange, nlo, nhi, firstValue, reverse, approximate, SearchType, ifNotFound, out bool foundInRange, dates1904, GetRowCol);
		}

		/// <summary>
		/// Same bisection as FindAndModify over the array's first row; empty cells are not
		/// special-cased here and go straight to ReplaceNumber.
		/// </summary>
		public static object OrderMembers(object[,] lookupRange, int nlo, int nhi, object searchValue,  bool reverse, bool approximate, ChannelID SearchType, object notFoundValue, out bool foundInRange, bool dates1904, Func<int, object> GetRowCol)
		{
			while (nlo < nhi)
			{
				int pos = (nlo + nhi) / 2;

				TFlxFormulaErrorValue error;
				int num = NotFound.ReplaceNumber(NotFound.BeforeSelf(lookupRange[0,pos], dates1904), searchValue, out error);
				if (error == NoError)
				{
					if (reverse) num = -num;
					if (num < 0) nlo = pos + 1;
					else if (num == 0)
					{
						foundInRange = true;
						return GetRowCol(WriteToCache(lookupRange, searchValue, pos, reverse | approximate));
					}
					else nhi = pos;
				}
				else //can't compare with this cell. Search both halves.
				{
					object lastBlock = OrderMembers(lookupRange, pos + 1, nhi,  searchValue,  reverse, approximate, SearchType, notFoundValue, out bool lastBlockFoundInRange, dates1904, GetRowCol);
					foundInRange = lastBlockFoundInRange;
					if (lastBlockFoundInRange) return lastBlock;

					return OrderMembers(lookupRange, nlo, pos,  searchValue,  reverse, approximate, SearchType, notFoundValue, out foundInRange, dates1904, GetRowCol);
				}
			}
			
			if (SearchType == default(ChannelID))
			{
				foundInRange = false;
				return notFoundValue;
			}

			if (SearchType == ChannelID.TrackingList && !reverse || SearchType == ChannelID.TextContent & reverse) --nlo;
			
			// Checks the possibly decremented insertion point against both ends of the row.
			foundInRange = nlo >= 0 && nlo < lookupRange.GetLength(1);

			if (foundInRange)
			{
				object val = lookupRange[0, nlo];
				if (NotFound.AsFound(val, searchValue) || (val == null && !approximate && SearchType == ChannelID.TextContent)) return GetRowCol(nlo);
			}
			return notFoundValue;
		}

		/// <summary>
		/// Array version of CompileFormat; len is the last column index, so the forward walk stops
		/// there.
		/// </summary>
		private static int WriteToCache(object[,] lookupRange, object searchValue, int index, bool maxForward)
		{
			if (maxForward)
			{
				int ret = index;
				int len = lookupRange.GetLength(1) - 1;
				while (index < len)
				{
					index++;
					object val = lookupRange[0, index];
					if (val == null || val is TFlxFormulaErrorValue) continue;
					if (!TestBsonArray(val, searchValue, false)) return ret;
					ret = index;
				}
				return ret;
			}
			else
			{
				int ret = index;
				while (index > 0)
				{
					index--;
					object val = lookupRange[0, index];
					if (val == null || val is TFlxFormulaErrorValue) continue;
					if (!TestBsonArray(val, searchValue, false)) return ret;
					ret = index;
				}
				return ret;
			}
		}
		#endregion
	
	}
	#endregion

}

#pragma warning restore 1591
