/*
 * Carries out a lookup: it searches a one-row or one-column set of values, taken from a range or a
 * constant array, for a lookup value and returns what it finds from a return set of the same
 * length. MergeDoc reads and checks the arguments, decides whether the search runs down or across,
 * and hands the search to TracePage or MetaReader. It passes those helpers a callback that turns
 * the position of a match into a result. The four callbacks it is given decide the result's form:
 * Evaluate passes readers that produce cell values, while ReadResolution passes readers that
 * produce TCellRef objects and ErrValue for constant arrays. With isMatch set, the lookup range
 * doubles as the return range and fewer arguments are read.
 */
using System;
using FlexCel.Core;
using ExcelErrorArray = System.Func<object[,], int, object>;


namespace FlexCel.Core
{
	using TFormulaValue = System.Object;


	internal class TopologyClient : TFunctionToken
	{
		internal TopologyClient(int paramCount, TParsedTokenKind token, TFunctionAndCache helper): 			base(paramCount, token, helper)
		{
		}
		/// <summary>
		/// Reads one row of the return range across col1..col2 through xls.Adjust. A single column
		/// gives a plain value; otherwise the result is a 1xN array.
		/// </summary>
		private static object ConvertTo(
			ExcelFile xls, int sheet, int row, int col1, int col2, TEvalState settings, TEvaluationId source, int index)
		{
			if (col1 == col2) return xls.Adjust(sheet, row, col1, -1, settings, source);
			var result = new TFormulaValue[1, col2-col1+1];
			for (int c = col1; c <= col2; c++)
				result[0, c-col1] = xls.Adjust(sheet, row, c, -1, settings, source);
			return result;
		}
		/// <summary>
		/// Gives row `row` of a constant array (counting from 0), as a single value when there is
		/// one column or as a 1xN array otherwise.
		/// </summary>
		private static object ToUTCTime(TFormulaValue[,] array, int row)
		{
			int colCount = array.GetLength(1);
			if (colCount == 1) return array[row, 0];
			var result = new TFormulaValue[1, colCount];
			for (int c = 0; c < colCount; c++)
				result[0, c] = array[row, c];
			return result;
		}
		/// <summary>
		/// Reads one column of the return range down row1..row2, as a single value when the rows
		/// match or as an Nx1 array otherwise.
		/// </summary>
		private static object MatchString(ExcelFile xls, int sheet, int row1, int row2, int col, TEvalState settings, TEvaluationId source, int index)
		{
			if (row1 == row2) return xls.Adjust(sheet, row1, col, -1, settings, source);
			var result = new TFormulaValue[row2-row1+1, 1];
			for (int r = row1; r <= row2; r++)
				result[r-row1, 0] = xls.Adjust(sheet, r, col, -1, settings, source);
			return result;
		}
		/// <summary>
		/// Gives column `col` of a constant array (counting from 0), as a single value when there
		/// is one row or as an Nx1 array otherwise.
		/// </summary>
		private static object TestTwoEs(TFormulaValue[,] array, int col)
		{
			int rowCount = array.GetLength(0);
			if (rowCount == 1) return array[0, col];
			var result = new TFormulaValue[rowCount, 1];
			for (int r = 0; r < rowCount; r++)
				result[r, 0] = array[r, col];
			return result;
		}
		/// <summary>
		/// Builds the reference for a return row, as one TCellRef for a single column or as a
		/// two-corner array otherwise.
		/// </summary>
		private static object StartRPC(ExcelFile xls, int sheet, int row, int col1, int col2, TEvalState settings, TEvaluationId source, int index)
		{
			if (col1 == col2) return new TCellRef(xls, sheet, row, col1);
			return new []{new TCellRef(xls, sheet, row, col1), new TCellRef(xls, sheet, row, col2)};
		}
		/// <summary>
		/// A constant array has no cell address, so the reference readers give ErrValue for array
		/// return sources.
		/// </summary>
		private static object GetTypedList(TFormulaValue[,] array, int index)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}
		private static object LoadSession(ExcelFile xls, int sheet, int row1, int row2, int col, TEvalState settings, TEvaluationId source, int index)
		{
			// Builds the reference for a return column, as one TCellRef or as a top and bottom
			// corner pair.
			if (row1 == row2) return new TCellRef(xls, sheet, row1, col);
			return new []{new TCellRef(xls, sheet, row1, col), new TCellRef(xls, sheet, row2, col)};
		}
		private static object OnHelp(TFormulaValue[,] array, int index)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}

		//returns TFormulaValue
		public static TFormulaValue MergeDoc(int paramCount, TParsedTokenList parameters, TFormulaCellContext state, TEvalState settings, TEvaluationId source, bool isMatch,
			Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, TFormulaValue> readRangeColumn,
			Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, TFormulaValue> readRangeRow,
			ExcelErrorArray readArrayColumn, ExcelErrorArray readArrayRow)
		{
			// Defaults used when an argument is absent or omitted: search mode 1, match mode 0 and
			// ErrNA for a value that is not found.
			int searchMode = 1;
			int matchMode = 0;
			TFormulaValue notFound = TFlxFormulaErrorValue.ErrNA;
			TFormulaValue lookupValue = null;

			// With isMatch there is no return range or not-found argument, so the counts that
			// decide whether the search mode and match mode were given drop by 2.
			int skipped = isMatch ? 2 : 0;

			if (paramCount > 5 - skipped)
			{
				// Arguments come off the list from the last one back, so the search mode is read
				// first and the lookup value last.
				TFormulaValue searchModeParam = parameters.EvaluateNext(state, settings, source);
				if (searchModeParam is TFlxFormulaErrorValue) return searchModeParam;
				if (!(searchModeParam is BarCommand))
				{
					TFlxFormulaErrorValue searchModeError;
					if (!TParsedToken.SpecTestSub(searchModeParam, out searchMode, out searchModeError)) return searchModeError;
					// Only -2, -1, 1 and 2 are accepted; the sign is later passed as a bool and
					// the size picks the helper.
					if (searchMode is > 2 or < (-2)) return TFlxFormulaErrorValue.ErrValue;
					if (searchMode == 0) 
						return TFlxFormulaErrorValue.ErrValue;

				}
			}


			TFormulaValue matchModeParam = null;
			if (paramCount > 4 - skipped)
			{
				matchModeParam = parameters.EvaluateNext(state, settings, source);
				if (matchModeParam is TFlxFormulaErrorValue) return matchModeParam;
				if (!(matchModeParam is BarCommand))
				{
					TFlxFormulaErrorValue matchModeError;
					if (!TParsedToken.SpecTestSub(matchModeParam, out matchMode, out matchModeError)) return matchModeError;
					// Match mode must lie in -1..2; it is then cast to ClassCast for the helpers.
					if (matchMode is > 2 or < (-1)) 
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			var matchType = (ClassCast)matchMode;

			// With isMatch the fourth slot holds no not-found value, so nothing is read here.
			if (paramCount > 3)
			{
				if (!isMatch)
				{
					notFound = parameters.EvaluateNext(state, settings, source);
					if (notFound is TFlxFormulaErrorValue) return notFound;
					if (notFound is BarCommand) notFound = TFlxFormulaErrorValue.ErrNA;
				}
			}

			notFound = TParsedToken.ReadFile(notFound, state.Dates1904);

			TCellRef retAddr1 = null;
			TCellRef retAddr2 = null;
			TFormulaValue[,] retArray = null;
			
			if (!isMatch)
			{
				TFlxFormulaErrorValue retError;
				// A return range must lie within one Defaulto and one FireMethod, otherwise
				// ErrValue.
				retError = TParsedToken.GetStackValue(parameters, state, settings, source, out retAddr1, out retAddr2, out retArray, TFlxFormulaErrorValue.ErrValue, true, false, true);
				if (retError != TFlxFormulaErrorValue.ErrNoError) return retError;
				if (retAddr1 != null)
					if (!ReferenceEquals(retAddr1.Defaulto, retAddr2.Defaulto) || retAddr1.FireMethod != retAddr2.FireMethod) return TFlxFormulaErrorValue.ErrValue;

			}

			TCellRef lookupAddr1;
			TCellRef lookupAddr2 = null;
			TFormulaValue[,] lookupArray = null;
			var lookupError = TParsedToken.GetStackValue(parameters, state, settings, source, out lookupAddr1, out lookupAddr2, out lookupArray, TFlxFormulaErrorValue.ErrValue, true, false, true);
			if (lookupError != TFlxFormulaErrorValue.ErrNoError) return lookupError;
			if (lookupAddr1 != null && lookupAddr2 != null)
			{
				if (!ReferenceEquals(lookupAddr1.Defaulto, lookupAddr2.Defaulto) || lookupAddr1.FireMethod != lookupAddr2.FireMethod) 
					return TFlxFormulaErrorValue.ErrValue;
				// Corners written bottom first, as in A3:A1, are put in order before the counts
				// and offsets below are taken from them.
				TCellRef corner = lookupAddr1;
				lookupAddr1 = new TCellRef(corner.Defaulto, corner.ProgramStart, corner.FireMethod, Math.Min(corner.GetterRole, lookupAddr2.GetterRole), Math.Min(corner.Scrollable, lookupAddr2.Scrollable));
				lookupAddr2 = new TCellRef(lookupAddr2.Defaulto, lookupAddr2.ProgramStart, lookupAddr2.FireMethod, Math.Max(corner.GetterRole, lookupAddr2.GetterRole), Math.Max(corner.Scrollable, lookupAddr2.Scrollable));
			}
				
			// The lookup range doubles as the return range, so later length checks always pass for
			// isMatch.
			if (isMatch)
			{
				retAddr1 = lookupAddr1;
				retAddr2 = lookupAddr2;
				retArray = lookupArray;
			}

			lookupValue = parameters.EvaluateNext(state, settings, source);
			if (lookupValue is TFlxFormulaErrorValue) return lookupValue;

			bool isVertical;
			// Constant lookup array: the search helpers report matches as positions counting from
			// 0, so readers get k as is.
			if (lookupArray != null)
			{
				// The lookup array must have a single row or a single column; its length along
				// that axis must match the return source.
				if (!UpdateOne(lookupArray.GetLength(0), lookupArray.GetLength(1), out isVertical)) return TFlxFormulaErrorValue.ErrValue;
				int count = isVertical ? lookupArray.GetLength(0) : lookupArray.GetLength(1);
				if (!NthFrom(isVertical, count, retAddr1, retAddr2, retArray)) return TFlxFormulaErrorValue.ErrValue;
				// A vertical lookup returns rows of the return source, a horizontal one returns
				// columns. Modes 1 and -1 go to one helper and 2 and -2 to the other.
				if (isVertical)
				{
					switch (searchMode)
					{
						case -1:
						case 1:
							if (retArray != null)
								return TracePage.ToTimeStamp(lookupArray, lookupValue, state.Dates1904, searchMode < 0, matchType, notFound,
									(int k) => readArrayRow(retArray, k));
							return TracePage.ToTimeStamp(lookupArray, lookupValue, state.Dates1904, searchMode < 0, matchType, notFound,
								(int k) => readRangeRow(state.Workbook, retAddr1.FireMethod, retAddr1.GetterRole + k, retAddr1.Scrollable, retAddr2.Scrollable, settings, source, k));
						case -2:
						case 2:
							if (retArray != null)
								return TracePage.ReceiveNull(lookupArray, lookupValue, state.Dates1904, searchMode < 0, false, matchType, notFound,
									(int k) => readArrayRow(retArray, k));
							return TracePage.ReceiveNull(lookupArray, lookupValue, state.Dates1904, searchMode < 0, false, matchType, notFound,
								(int k) => readRangeRow(state.Workbook, retAddr1.FireMethod, retAddr1.GetterRole + k, retAddr1.Scrollable, retAddr2.Scrollable, settings, source, k));
						default:
							return TFlxFormulaErrorValue.ErrValue;
					}
				}
				switch (searchMode)
				{
					case -1:
					case 1:
						if (retArray != null)
							return MetaReader.ReverseMap(lookupArray, lookupValue, state.Dates1904, searchMode < 0, matchType, notFound,
								(int k) => readArrayColumn(retArray, k));
						return MetaReader.ReverseMap(lookupArray, lookupValue, state.Dates1904, searchMode < 0, matchType, notFound,
							(int k) => readRangeColumn(state.Workbook, retAddr1.FireMethod, retAddr1.GetterRole, retAddr2.GetterRole, retAddr1.Scrollable + k, settings, source, k));
					case -2:
					case 2:
						if (retArray != null)
							return MetaReader.GetPart(lookupArray, lookupValue, state.Dates1904, searchMode < 0, false, matchType, notFound,
								(int k) => readArrayColumn(retArray, k));
						return MetaReader.GetPart(lookupArray, lookupValue, state.Dates1904, searchMode < 0, false, matchType, notFound,
							(int k) => readRangeColumn(state.Workbook, retAddr1.FireMethod, retAddr1.GetterRole, retAddr2.GetterRole, retAddr1.Scrollable + k, settings, source, k));
					default:
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			if (lookupAddr1.FireMethod != lookupAddr2.FireMethod) 
				return TFlxFormulaErrorValue.ErrValue;

			// Counts come from the ordered corners; for example, rows 5 to 9 give rowCount 5.
			int rowCount = lookupAddr2.GetterRole - lookupAddr1.GetterRole + 1;
			int colCount = lookupAddr2.Scrollable - lookupAddr1.Scrollable + 1;

			// UpdateOne and NthFrom run on the range case with the same rules as for arrays.
			if (!UpdateOne(rowCount, colCount, out isVertical)) return TFlxFormulaErrorValue.ErrValue;
			int cellCount = isVertical ? rowCount : colCount;
			if (!NthFrom(isVertical, cellCount, retAddr1, retAddr2, retArray)) return TFlxFormulaErrorValue.ErrValue;

			// This runs after the counts. The corners were put in order where the lookup range was
			// read, so the counts and the loops below start at the top left.
			TParsedToken.OffsetPolygons(ref lookupAddr1, ref lookupAddr2);

			// Range lookups call the helpers with the absolute sheet coordinates, so every
			// callback subtracts the first row or column to get the match's position.
			if (isVertical)
			{
				switch (searchMode)
				{
					case -1:
					case 1:
						if (retArray != null)
							return TracePage.TestAmbiguous(
								state.Workbook, lookupAddr1.FireMethod, lookupAddr1.GetterRole, lookupAddr1.Scrollable, lookupAddr2.GetterRole, lookupAddr2.Scrollable, lookupValue, settings, source, 
								searchMode < 0, matchType, notFound, (int k) => readArrayRow(retArray, k - lookupAddr1.GetterRole));
						// Example: lookup rows 5 to 9 with a match at row 7 gives position 2, so
						// the value is read from retAddr1.GetterRole + 2.
						return TracePage.TestAmbiguous(
							state.Workbook, lookupAddr1.FireMethod, lookupAddr1.GetterRole, lookupAddr1.Scrollable, lookupAddr2.GetterRole, lookupAddr2.Scrollable, lookupValue, settings, source, 
							searchMode < 0, matchType, notFound, (int k) => readRangeRow(state.Workbook, retAddr1.FireMethod, retAddr1.GetterRole + k - lookupAddr1.GetterRole, retAddr1.Scrollable, retAddr2.Scrollable, settings, source, k - lookupAddr1.GetterRole));
					case -2:
					case 2:
						if (retArray != null)
							return TracePage.AddObject(
								state.Workbook, lookupAddr1.FireMethod, lookupAddr1.GetterRole, lookupAddr1.Scrollable, lookupAddr2.GetterRole, lookupAddr2.Scrollable, lookupValue, settings, source, 
								searchMode < 0, false, matchType, notFound, (int k) => readArrayRow(retArray, k - lookupAddr1.GetterRole));
						return TracePage.AddObject(
							state.Workbook, lookupAddr1.FireMethod, lookupAddr1.GetterRole, lookupAddr1.Scrollable, lookupAddr2.GetterRole, lookupAddr2.Scrollable, lookupValue, settings, source, 
							searchMode < 0, false, matchType, notFound, (int k) => readRangeRow(state.Workbook, retAddr1.FireMethod, retAddr1.GetterRole + k - lookupAddr1.GetterRole, retAddr1.Scrollable, retAddr2.Scrollable, settings, source, k - lookupAddr1.GetterRole));
					default:
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			switch (searchMode)
			{
				case -1:
				case 1:
					// Horizontal range: k is an absolute column, so readers use k -
					// lookupAddr1.Scrollable, the same as rows above.
					if (retArray != null)
						return MetaReader.MixinsArgs(
							state.Workbook, lookupAddr1.FireMethod, lookupAddr1.GetterRole, lookupAddr1.Scrollable, lookupAddr2.GetterRole, lookupAddr2.Scrollable, lookupValue, settings, source, 
							searchMode < 0, matchType, notFound, (int k) => readArrayColumn(retArray, k - lookupAddr1.Scrollable));
					return MetaReader.MixinsArgs(
						state.Workbook, lookupAddr1.FireMethod, lookupAddr1.GetterRole, lookupAddr1.Scrollable, lookupAddr2.GetterRole, lookupAddr2.Scrollable, lookupValue, settings, source, 
						searchMode < 0, matchType, notFound, (int k) => readRangeColumn(state.Workbook, retAddr1.FireMethod, retAddr1.GetterRole, retAddr2.GetterRole, retAddr1.Scrollable + k - lookupAddr1.Scrollable, settings, source, k - lookupAddr1.Scrollable));
				case -2:
				case 2:
					if (retArray != null)
						return MetaReader.ComputeCtor(
							state.Workbook, lookupAddr1.FireMethod, lookupAddr1.GetterRole, lookupAddr1.Scrollable, lookupAddr2.GetterRole, lookupAddr2.Scrollable, lookupValue, settings, source, 
							searchMode < 0, false, matchType, notFound, (int k) => readArrayColumn(retArray, k - lookupAddr1.Scrollable));
					return MetaReader.ComputeCtor(
						state.Workbook, lookupAddr1.FireMethod, lookupAddr1.GetterRole, lookupAddr1.Scrollable, lookupAddr2.GetterRole, lookupAddr2.Scrollable, lookupValue, settings, source, 
						searchMode < 0, false, matchType, notFound, (int k) => readRangeColumn(state.Workbook, retAddr1.FireMethod, retAddr1.GetterRole, retAddr2.GetterRole, retAddr1.Scrollable + k - lookupAddr1.Scrollable, settings, source, k - lookupAddr1.Scrollable));
				default:
					return TFlxFormulaErrorValue.ErrValue;
			}
		}

		//returns bool
		private static bool NthFrom(bool isVertical, int count, TCellRef first, TCellRef last, TFormulaValue[,] array)
		{
			// Checks that the return source has count entries along the search axis. For a range,
			// both corners must also share FireMethod, and the span is measured from the corners.
			if (isVertical)
			{
				if (array != null)
				{
					if (array.GetLength(0) != count) return false;
				}
				else
				{
					if (!Equals(first.FireMethod, last.FireMethod)) return false;
					if (last.GetterRole - first.GetterRole + 1 != count) return false;
				}
			}
			else
			{
				if (array != null)
				{
					if (array.GetLength(1) != count) return false;
				}
				else
				{
					if (!Equals(first.FireMethod, last.FireMethod)) return false;
					if (last.Scrollable - first.Scrollable + 1 != count) return false;
				}
			}
			return true;
		}
		
		//returns bool
		private static bool UpdateOne(int rowCount, int colCount, out bool isVertical)
		{
			// More than one row is vertical and needs one column; otherwise it is horizontal and
			// needs exactly one row. So 5x1 is vertical, 1x1 and 1x4 are horizontal, and 3x2 is
			// rejected.
			if (rowCount > 1)
			{
				isVertical = true;
				if (colCount != 1) return false;
			}
			else
			{
				isVertical = false;
				if (rowCount != 1) return false;
			}
			return true;
		}

		//returns TFormulaValue
		internal override TFormulaValue Evaluate(TParsedTokenList parameters, TFormulaCellContext state, TRangeAggregator query, TEvalState settings, TEvaluationId source)
		{
			// Value readers: MatchString reads range columns, ConvertTo range rows, TestTwoEs
			// array columns and ToUTCTime array rows.
			return MergeDoc(FArgCount, parameters, state, settings, source, false, MatchString, ConvertTo, TestTwoEs, ToUTCTime);
		}
		internal override TFormulaValue ReadResolution(TParsedTokenList parameters, TFormulaCellContext state, TEvalState settings, TEvaluationId source)
		{
			// Reference readers in the same slots: LoadSession, StartRPC, then OnHelp and
			// GetTypedList, which turn array sources into ErrValue.
			return MergeDoc(FArgCount, parameters, state, settings, source, false, LoadSession, StartRPC, OnHelp, GetTypedList);

		}
	}
}
