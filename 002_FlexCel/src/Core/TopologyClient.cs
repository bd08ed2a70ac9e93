using System;
using FlexCel.Core;
using ExcelErrorArray = System.Func<object[,], int, object>;


namespace FlexCel.Core
{
	using TFormulaValue = System.Object;


	internal class TopologyClient : BinderTarget
	{
		internal TopologyClient(int paramCount, Hresult token, SchemaHelper helper): 			base(paramCount, token, helper)
		{
		}
		private static object ConvertTo(
			ExcelFile xls, int sheet, int row, int col1, int col2, SettingsModule settings, CV_SourceFile source, int index)
		{
			if (col1 == col2) return xls.CStyleComment(sheet, row, col1, -1, settings, source);
			var result = new TFormulaValue[1, col2-col1+1];
			for (int c = col1; c <= col2; c++)
				result[0, c-col1] = xls.CStyleComment(sheet, row, c, -1, settings, source);
			return result;
		}
		private static object ToUTCTime(TFormulaValue[,] array, int row)
		{
			int colCount = array.GetLength(1);
			if (colCount == 1) return array[row, 0];
			var result = new TFormulaValue[1, colCount];
			for (int c = 0; c < colCount; c++)
				result[0, c] = array[row, c];
			return result;
		}
		private static object MatchString(ExcelFile xls, int sheet, int row1, int row2, int col, SettingsModule settings, CV_SourceFile source, int index)
		{
			if (row1 == row2) return xls.CStyleComment(sheet, row1, col, -1, settings, source);
			var result = new TFormulaValue[row2-row1+1, 1];
			for (int r = row1; r <= row2; r++)
				result[r-row1, 0] = xls.CStyleComment(sheet, r, col, -1, settings, source);
			return result;
		}
		private static object TestTwoEs(TFormulaValue[,] array, int col)
		{
			int rowCount = array.GetLength(0);
			if (rowCount == 1) return array[0, col];
			var result = new TFormulaValue[rowCount, 1];
			for (int r = 0; r < rowCount; r++)
				result[r, 0] = array[r, col];
			return result;
		}
		private static object StartRPC(ExcelFile xls, int sheet, int row, int col1, int col2, SettingsModule settings, CV_SourceFile source, int index)
		{
			if (col1 == col2) return new SystemHeaders(xls, sheet, row, col1);
			return new []{new SystemHeaders(xls, sheet, row, col1), new SystemHeaders(xls, sheet, row, col2)};
		}
		private static object GetTypedList(TFormulaValue[,] array, int index)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}
		private static object LoadSession(ExcelFile xls, int sheet, int row1, int row2, int col, SettingsModule settings, CV_SourceFile source, int index)
		{
			if (row1 == row2) return new SystemHeaders(xls, sheet, row1, col);
			return new []{new SystemHeaders(xls, sheet, row1, col), new SystemHeaders(xls, sheet, row2, col)};
		}
		private static object OnHelp(TFormulaValue[,] array, int index)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}

		//returns TFormulaValue
		public static TFormulaValue MergeDoc(int paramCount, TimerData parameters, Product state, SettingsModule settings, CV_SourceFile source, bool isMatch,
			Func<ExcelFile, int, int, int, int, SettingsModule, CV_SourceFile, int, TFormulaValue> readRangeColumn,
			Func<ExcelFile, int, int, int, int, SettingsModule, CV_SourceFile, int, TFormulaValue> readRangeRow,
			ExcelErrorArray readArrayColumn, ExcelErrorArray readArrayRow)
		{
			int searchMode = 1;
			int matchMode = 0;
			TFormulaValue notFound = TFlxFormulaErrorValue.ErrNA;
			TFormulaValue lookupValue = null;

			// For the match variant the return-array and not-found arguments are absent, so the
			// optional parameter positions shift down by two.
			int skipped = isMatch ? 2 : 0;

			// Parameters are read last to first, so the optional search mode is popped before
			// match mode, not-found, the return range, the lookup range and the lookup value.
			if (paramCount > 5 - skipped)
			{
				TFormulaValue searchModeParam = parameters.AllTriggers(state, settings, source);
				if (searchModeParam is TFlxFormulaErrorValue) return searchModeParam;
				if (!(searchModeParam is BarCommand))
				{
					TFlxFormulaErrorValue searchModeError;
					if (!ConvCast.IllegalAsync(searchModeParam, out searchMode, out searchModeError)) return searchModeError;
					// Search mode must be -2, -1, 1 or 2; zero and anything outside that range
					// give #VALUE!.
					if (searchMode is > 2 or < (-2)) return TFlxFormulaErrorValue.ErrValue;
					if (searchMode == 0) 
						return TFlxFormulaErrorValue.ErrValue;

				}
			}


			TFormulaValue matchModeParam = null;
			if (paramCount > 4 - skipped)
			{
				matchModeParam = parameters.AllTriggers(state, settings, source);
				if (matchModeParam is TFlxFormulaErrorValue) return matchModeParam;
				if (!(matchModeParam is BarCommand))
				{
					TFlxFormulaErrorValue matchModeError;
					if (!ConvCast.IllegalAsync(matchModeParam, out matchMode, out matchModeError)) return matchModeError;
					// Match mode is only accepted from -1 to 2 and is then cast directly to the
					// match type enum.
					if (matchMode is > 2 or < (-1)) 
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			var matchType = (ClassCast)matchMode;

			if (paramCount > 3)
			{
				if (!isMatch)
				{
					notFound = parameters.AllTriggers(state, settings, source);
					if (notFound is TFlxFormulaErrorValue) return notFound;
					// An empty not-found argument behaves as if it had been omitted, so a miss
					// still yields #N/A.
					if (notFound is BarCommand) notFound = TFlxFormulaErrorValue.ErrNA;
				}
			}

			notFound = ConvCast.LastOrDefault(notFound, state.Eventbox);

			SystemHeaders retAddr1 = null;
			SystemHeaders retAddr2 = null;
			TFormulaValue[,] retArray = null;
			
			if (!isMatch)
			{
				TFlxFormulaErrorValue retError;
				retError = ConvCast.InflateMember(parameters, state, settings, source, out retAddr1, out retAddr2, out retArray, TFlxFormulaErrorValue.ErrValue, true, false, true);
				if (retError != TFlxFormulaErrorValue.ErrNoError) return retError;
				// A return range must lie on a single sheet of one workbook; a range spanning
				// sheets gives #VALUE!.
				if (retAddr1 != null)
					if (!ReferenceEquals(retAddr1.WriteToStream, retAddr2.WriteToStream) || retAddr1.Mapped2 != retAddr2.Mapped2) return TFlxFormulaErrorValue.ErrValue;

			}

			SystemHeaders lookupAddr1;
			SystemHeaders lookupAddr2 = null;
			TFormulaValue[,] lookupArray = null;
			var lookupError = ConvCast.InflateMember(parameters, state, settings, source, out lookupAddr1, out lookupAddr2, out lookupArray, TFlxFormulaErrorValue.ErrValue, true, false, true);
			if (lookupError != TFlxFormulaErrorValue.ErrNoError) return lookupError;
			if (lookupAddr1 != null && lookupAddr2 != null)
				if (!ReferenceEquals(lookupAddr1.WriteToStream, lookupAddr2.WriteToStream) || lookupAddr1.Mapped2 != lookupAddr2.Mapped2) 
					return TFlxFormulaErrorValue.ErrValue;
				
			// In the match variant the lookup range doubles as the return range, so both are
			// checked and indexed identically.
			if (isMatch)
			{
				retAddr1 = lookupAddr1;
				retAddr2 = lookupAddr2;
				retArray = lookupArray;
			}

			lookupValue = parameters.AllTriggers(state, settings, source);
			if (lookupValue is TFlxFormulaErrorValue) return lookupValue;

			bool isVertical;
			if (lookupArray != null)
			{
				// The lookup must be a single row or column; its length then has to equal the
				// return range's length along the same axis.
				if (!UpdateOne(lookupArray.GetLength(0), lookupArray.GetLength(1), out isVertical)) return TFlxFormulaErrorValue.ErrValue;
				int count = isVertical ? lookupArray.GetLength(0) : lookupArray.GetLength(1);
				if (!NthFrom(isVertical, count, retAddr1, retAddr2, retArray)) return TFlxFormulaErrorValue.ErrValue;
				if (isVertical)
				{
					// Search modes 1 and -1 scan linearly, with negative values scanning from the
					// end; 2 and -2 use binary search.
					switch (searchMode)
					{
						case -1:
						case 1:
							if (retArray != null)
								return TracePage.ToTimeStamp(lookupArray, lookupValue, state.Eventbox, searchMode < 0, matchType, notFound,
									(int k) => readArrayRow(retArray, k));
							// For a vertical lookup, index k selects row k of the return range,
							// which may itself span several columns.
							return TracePage.ToTimeStamp(lookupArray, lookupValue, state.Eventbox, searchMode < 0, matchType, notFound,
								(int k) => readRangeRow(state.Broken, retAddr1.Mapped2, retAddr1.SendAsync + k, retAddr1.SupportedFlags, retAddr2.SupportedFlags, settings, source, k));
						case -2:
						case 2:
							if (retArray != null)
								return TracePage.ReceiveNull(lookupArray, lookupValue, state.Eventbox, searchMode < 0, false, matchType, notFound,
									(int k) => readArrayRow(retArray, k));
							return TracePage.ReceiveNull(lookupArray, lookupValue, state.Eventbox, searchMode < 0, false, matchType, notFound,
								(int k) => readRangeRow(state.Broken, retAddr1.Mapped2, retAddr1.SendAsync + k, retAddr1.SupportedFlags, retAddr2.SupportedFlags, settings, source, k));
						default:
							return TFlxFormulaErrorValue.ErrValue;
					}
				}
				switch (searchMode)
				{
					case -1:
					case 1:
						if (retArray != null)
							return MetaReader.ReverseMap(lookupArray, lookupValue, state.Eventbox, searchMode < 0, matchType, notFound,
								(int k) => readArrayColumn(retArray, k));
						// For a horizontal lookup, index k selects column k of the return range,
						// spanning all of its rows.
						return MetaReader.ReverseMap(lookupArray, lookupValue, state.Eventbox, searchMode < 0, matchType, notFound,
							(int k) => readRangeColumn(state.Broken, retAddr1.Mapped2, retAddr1.SendAsync, retAddr2.SendAsync, retAddr1.SupportedFlags + k, settings, source, k));
					case -2:
					case 2:
						if (retArray != null)
							return MetaReader.GetPart(lookupArray, lookupValue, state.Eventbox, searchMode < 0, false, matchType, notFound,
								(int k) => readArrayColumn(retArray, k));
						return MetaReader.GetPart(lookupArray, lookupValue, state.Eventbox, searchMode < 0, false, matchType, notFound,
							(int k) => readRangeColumn(state.Broken, retAddr1.Mapped2, retAddr1.SendAsync, retAddr2.SendAsync, retAddr1.SupportedFlags + k, settings, source, k));
					default:
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			// From here on the lookup is a cell reference, not an array, so both corners must
			// share the same sheet.
			if (lookupAddr1.Mapped2 != lookupAddr2.Mapped2) 
				return TFlxFormulaErrorValue.ErrValue;

			// Inclusive sizes, so a range from row 3 to row 7 gives 7 - 3 + 1 = 5 rows.
			int rowCount = lookupAddr2.SendAsync - lookupAddr1.SendAsync + 1;
			int colCount = lookupAddr2.SupportedFlags - lookupAddr1.SupportedFlags + 1;

			if (!UpdateOne(rowCount, colCount, out isVertical)) return TFlxFormulaErrorValue.ErrValue;
			int cellCount = isVertical ? rowCount : colCount;
			if (!NthFrom(isVertical, cellCount, retAddr1, retAddr2, retArray)) return TFlxFormulaErrorValue.ErrValue;

			// Normalizes the corners so the loops below see the top-left first; counts were taken
			// before, so they stay correct either way.
			ConvCast.AsStream(ref lookupAddr1, ref lookupAddr2);

			if (isVertical)
			{
				switch (searchMode)
				{
					case -1:
					case 1:
						if (retArray != null)
							return TracePage.TestAmbiguous(
								state.Broken, lookupAddr1.Mapped2, lookupAddr1.SendAsync, lookupAddr1.SupportedFlags, lookupAddr2.SendAsync, lookupAddr2.SupportedFlags, lookupValue, settings, source, 
								searchMode < 0, matchType, notFound, (int k) => readArrayRow(retArray, k - lookupAddr1.SendAsync));
						return TracePage.TestAmbiguous(
							state.Broken, lookupAddr1.Mapped2, lookupAddr1.SendAsync, lookupAddr1.SupportedFlags, lookupAddr2.SendAsync, lookupAddr2.SupportedFlags, lookupValue, settings, source, 
							searchMode < 0, matchType, notFound, (int k) => readRangeRow(state.Broken, retAddr1.Mapped2, retAddr1.SendAsync + k - lookupAddr1.SendAsync, retAddr1.SupportedFlags, retAddr2.SupportedFlags, settings, source, k - lookupAddr1.SendAsync));
					case -2:
					case 2:
						if (retArray != null)
							return TracePage.AddObject(
								state.Broken, lookupAddr1.Mapped2, lookupAddr1.SendAsync, lookupAddr1.SupportedFlags, lookupAddr2.SendAsync, lookupAddr2.SupportedFlags, lookupValue, settings, source, 
								searchMode < 0, false, matchType, notFound, (int k) => readArrayRow(retArray, k - lookupAddr1.SendAsync));
						return TracePage.AddObject(
							state.Broken, lookupAddr1.Mapped2, lookupAddr1.SendAsync, lookupAddr1.SupportedFlags, lookupAddr2.SendAsync, lookupAddr2.SupportedFlags, lookupValue, settings, source, 
							searchMode < 0, false, matchType, notFound, (int k) => readRangeRow(state.Broken, retAddr1.Mapped2, retAddr1.SendAsync + k - lookupAddr1.SendAsync, retAddr1.SupportedFlags, retAddr2.SupportedFlags, settings, source, k - lookupAddr1.SendAsync));
					default:
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			switch (searchMode)
			{
				case -1:
				case 1:
					if (retArray != null)
						return MetaReader.MixinsArgs(
							state.Broken, lookupAddr1.Mapped2, lookupAddr1.SendAsync, lookupAddr1.SupportedFlags, lookupAddr2.SendAsync, lookupAddr2.SupportedFlags, lookupValue, settings, source, 
							searchMode < 0, matchType, notFound, (int k) => readArrayColumn(retArray, k - lookupAddr1.SupportedFlags));
					return MetaReader.MixinsArgs(
						state.Broken, lookupAddr1.Mapped2, lookupAddr1.SendAsync, lookupAddr1.SupportedFlags, lookupAddr2.SendAsync, lookupAddr2.SupportedFlags, lookupValue, settings, source, 
						searchMode < 0, matchType, notFound, (int k) => readRangeColumn(state.Broken, retAddr1.Mapped2, retAddr1.SendAsync, retAddr2.SendAsync, retAddr1.SupportedFlags + k - lookupAddr1.SupportedFlags, settings, source, k - lookupAddr1.SupportedFlags));
				case -2:
				case 2:
					if (retArray != null)
						return MetaReader.ComputeCtor(
							state.Broken, lookupAddr1.Mapped2, lookupAddr1.SendAsync, lookupAddr1.SupportedFlags, lookupAddr2.SendAsync, lookupAddr2.SupportedFlags, lookupValue, settings, source, 
							searchMode < 0, false, matchType, notFound, (int k) => readArrayColumn(retArray, k - lookupAddr1.SupportedFlags));
					return MetaReader.ComputeCtor(
						state.Broken, lookupAddr1.Mapped2, lookupAddr1.SendAsync, lookupAddr1.SupportedFlags, lookupAddr2.SendAsync, lookupAddr2.SupportedFlags, lookupValue, settings, source, 
						searchMode < 0, false, matchType, notFound, (int k) => readRangeColumn(state.Broken, retAddr1.Mapped2, retAddr1.SendAsync, retAddr2.SendAsync, retAddr1.SupportedFlags + k - lookupAddr1.SupportedFlags, settings, source, k - lookupAddr1.SupportedFlags));
				default:
					return TFlxFormulaErrorValue.ErrValue;
			}
		}

		//returns bool
		private static bool NthFrom(bool isVertical, int count, SystemHeaders first, SystemHeaders last, TFormulaValue[,] array)
		{
			if (isVertical)
			{
				if (array != null)
				{
					if (array.GetLength(0) != count) return false;
				}
				else
				{
					if (!Equals(first.Mapped2, last.Mapped2)) return false;
					if (last.SendAsync - first.SendAsync + 1 != count) return false;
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
					if (!Equals(first.Mapped2, last.Mapped2)) return false;
					if (last.SupportedFlags - first.SupportedFlags + 1 != count) return false;
				}
			}
			return true;
		}
		
		//returns bool
		private static bool UpdateOne(int rowCount, int colCount, out bool isVertical)
		{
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
		internal override TFormulaValue PrimitiveType(TimerData parameters, Product state, GetQuery query, SettingsModule settings, CV_SourceFile source)
		{
			// Value evaluation returns cell contents as scalars, or as 1xN or Nx1 arrays when a
			// match spans several cells.
			return MergeDoc(ModelChildren, parameters, state, settings, source, false, MatchString, ConvertTo, TestTwoEs, ToUTCTime);
		}
		internal override TFormulaValue ProcessRPC(TimerData parameters, Product state, SettingsModule settings, CV_SourceFile source)
		{
			// Reference evaluation returns a single reference, or a two-element array of corner
			// references; array inputs give #VALUE! because an array has no reference.
			return MergeDoc(ModelChildren, parameters, state, settings, source, false, LoadSession, StartRPC, OnHelp, GetTypedList);

		}
	}
}
