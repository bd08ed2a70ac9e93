using System;

// ReSharper disable InconsistentNaming
namespace FlexCel.Core
{
	internal class FakeFileSystem : Evaluator
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal FakeFileSystem(int INIT_NUM_SIZE, SortHelpers activePane, ArrayWrapper evaluatorList)
			: base(INIT_NUM_SIZE, activePane, evaluatorList)
		{
			
		}

		private static object GetColumnCells(ExcelFile xls, int sheet, int beginRow, int endRow, int col, StopOption stopOption, MyEnum2 mode, int index)
		{
			if (beginRow == endRow)
			{
                return xls.CanExecuteRedo(sheet, beginRow, col, -1, stopOption, mode);
			}

			else
			{
				object[,] retArray = new object[endRow - beginRow + 1, 1];
				for (int i = beginRow; i <= endRow; i++)
				{
					retArray[i - beginRow, 0] = xls.CanExecuteRedo(sheet, i, col, -1, stopOption, mode);
				}
				return retArray;
			}
		}

		private static object ER2C(object[,] retArray, int valuesPos)
		{
			int lenCol = retArray.GetLength(1);
			if (lenCol == 1)
			{
				return retArray[valuesPos, 0];
			}

			object[,] valuesR = new object[1, lenCol];
			for (int i = 0; i < lenCol; i++)
			{
				valuesR[0, i] = retArray[valuesPos, i];
			}
			return valuesR;		
		}

		private static object GetRowCells(ExcelFile xls, int sheet, int row, int beginCol, int endCol, StopOption stopOption, MyEnum2 mode, int index)
		{
			if (beginCol == endCol)
			{
                return xls.CanExecuteRedo(sheet, row, beginCol, -1, stopOption, mode);
			}

			else
			{
				object[,] retArray = new object[1, endCol - beginCol + 1 ];
				for (int i = beginCol; i <= endCol; i++)
				{
					retArray[0, i - beginCol] = xls.CanExecuteRedo(sheet, row, i, -1, stopOption, mode);
				}
				return retArray;
			}
		}

		private static object C2R(object[,] retArray, int valuesPos)
		{
			int lenRow = retArray.GetLength(0);
			if (lenRow == 1)
			{
				return retArray[0, valuesPos];
			}

			object[,] valuesC = new object[lenRow, 1];
			for (int i = 0; i < lenRow; i++)
			{
				valuesC[i, 0] = retArray[i, valuesPos];
			}
			return valuesC;
		}


		private static object GetRowReference(ExcelFile xls, int sheet, int row, int beginCol, int endCol, StopOption stopOption, MyEnum2 mode, int index)
		{
			if (beginCol == endCol)
			{
				return new EventQuery(xls, sheet, row, beginCol);
			}

			return new EventQuery[] { new EventQuery(xls, sheet, row, beginCol), new EventQuery(xls, sheet, row, endCol) };
		}

		private static object A2C(object[,] retArray, int valuesPos)
		{
		//intentionally fail
			return TFlxFormulaErrorValue.ErrValue;
		}

		private static object GetColumnReference(ExcelFile xls, int sheet, int beginRow, int endRow, int col, StopOption stopOption, MyEnum2 mode, int index)
		{
			if (beginRow == endRow)
			{
				return new EventQuery(xls, sheet, beginRow, col);
			}

			return new EventQuery[] { new EventQuery(xls, sheet, beginRow, col), new EventQuery(xls, sheet, endRow, col) };
		}

		private static object A2R(object[,] retArray, int valuesPos)
		{
		//intentionally fail
			return TFlxFormulaErrorValue.ErrValue;
		}

		public static object SmartBind(int argCount, BaseClass args, InsertMarker context, StopOption stopOption, MyEnum2 mode, bool matchOnly,
			Func<ExcelFile, int, int, int, int, StopOption, MyEnum2, int, object> getColumnValues,
			Func<ExcelFile, int, int, int, int, StopOption, MyEnum2, int, object> getRowValues,
			Func<object[,], int, object> columnFromArray,
			Func<object[,], int, object> rowFromArray)
		{
			int searchMode = 1;
			int matchModeValue = 0;
			object notFound = TFlxFormulaErrorValue.ErrNA;
			// When only the match position is wanted, there is no return-array argument, so the
			// search-mode and match-mode arguments sit two positions earlier in the count.
			int skippedArgs = matchOnly ? 2 : 0;

			// Arguments are popped from last to first, so the optional trailing ones are read
			// before the lookup value, which is read last.
			if (argCount > 5 - skippedArgs)
			{
				object eSearchMode = args.InsertItemAt(context, stopOption, mode);
				if (eSearchMode is TFlxFormulaErrorValue) return eSearchMode;
				if (!(eSearchMode is ServiceAdded))
				{
					if (!CheckIdWindow.OnDrop(eSearchMode, out searchMode, out TFlxFormulaErrorValue ffe)) return ffe;
					// Only -2, -1, 1 and 2 are accepted. Zero falls between the range bounds and
					// is rejected separately.
					if (searchMode > 2 || searchMode < -2) return TFlxFormulaErrorValue.ErrValue;
					if (searchMode == 0) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			if (argCount > 4 - skippedArgs)
			{
				object eMatchMode = args.InsertItemAt(context, stopOption, mode);
				if (eMatchMode is TFlxFormulaErrorValue) return eMatchMode;
				if (!(eMatchMode is ServiceAdded))
				{
					if (!CheckIdWindow.OnDrop(eMatchMode, out matchModeValue, out TFlxFormulaErrorValue ffe)) return ffe;
					// Match mode must lie in -1..2 before it is cast to the enum.
					if (matchModeValue > 2 || matchModeValue < -1) return TFlxFormulaErrorValue.ErrValue;
				}
			}
			HtmlResponse matchMode = (HtmlResponse)matchModeValue;

			if (argCount > 3 && !matchOnly)
			{
				notFound = args.InsertItemAt(context, stopOption, mode);
				if (notFound is TFlxFormulaErrorValue) return notFound;
				// An omitted not-found argument falls back to #N/A, the same as when it is absent.
				if (notFound is ServiceAdded) notFound = TFlxFormulaErrorValue.ErrNA;
			}
			notFound = CheckIdWindow.GetPart(notFound, context.PageWrite);

			EventQuery retAddr1 = null;
			EventQuery retAddr2 = null;
			object[,] retArray = null;
			if (!matchOnly)
			{
				TFlxFormulaErrorValue retErr = CheckIdWindow.ShowInternal(args, context, stopOption, mode, out retAddr1, out retAddr2, out retArray, TFlxFormulaErrorValue.ErrValue, true, false, true);
				if (retErr != NoError) return retErr;
				if (retAddr1 != null)
				{
					// A returned reference has to stay on one sheet. Both corners are compared by
					// identity and by sheet index.
					if (!ReferenceEquals(retAddr1.FirstString, retAddr2.FirstString) || retAddr1.Chunk0 != retAddr2.Chunk0) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			EventQuery valAddr1 = null;
			EventQuery valAddr2 = null;
			object[,] valArray = null;
			TFlxFormulaErrorValue valErr = CheckIdWindow.ShowInternal(args, context, stopOption, mode, out valAddr1, out valAddr2, out valArray, TFlxFormulaErrorValue.ErrValue, true, false, true);
			if (valErr != NoError) return valErr;
			if (valAddr1 != null && valAddr2 != null)
			{
				if (!ReferenceEquals(valAddr1.FirstString, valAddr2.FirstString) || valAddr1.Chunk0 != valAddr2.Chunk0) return TFlxFormulaErrorValue.ErrValue;
			}

			if (matchOnly)
			{
				// For the match-only variant, the lookup range doubles as the return range, so the
				// size checks below always pass.
				retAddr1 = valAddr1;
				retAddr2 = valAddr2;
				retArray = valArray;
			}

			object lookupValue = args.InsertItemAt(context, stopOption, mode);
			if (lookupValue is TFlxFormulaErrorValue) return lookupValue;

			bool vertical;
			Func<int, object> getResult;
			// An array lookup range is indexed from zero. A reference range is searched in sheet
			// coordinates, so its callbacks subtract the first row or column of the range.
			if (valArray != null)
			{
				// The lookup range must be a single row or a single column. A 1x1 range counts as
				// a row.
				if (!GetValueText(valArray.GetLength(0), valArray.GetLength(1), out vertical)) return TFlxFormulaErrorValue.ErrValue;
				int count = vertical ? valArray.GetLength(0) : valArray.GetLength(1);
				// The return range must have as many rows (vertical) or columns (horizontal) as
				// the lookup range has values. For example, a lookup range of 5 rows needs a
				// return range of 5 rows.
				if (!CheckReturnSize(vertical, count, retAddr1, retAddr2, retArray)) return TFlxFormulaErrorValue.ErrValue;

				if (vertical)
				{
					// For a vertical lookup, each match yields a whole row of the return range, so
					// the row getter is used. A horizontal lookup uses the column getter.
					if (retArray != null) getResult = i => rowFromArray(retArray, i);
					else getResult = i => getRowValues(context.HeadersIndex, retAddr1.Chunk0, retAddr1.BotToUser + i, retAddr1.Thumbsup, retAddr2.Thumbsup, stopOption, mode, i);

					switch (searchMode)
					{
						case -1:
						case 1:
							// Negative modes search in reverse. Modes ±1 use one search routine
							// and ±2 another.
							return DbiDbgHdr.FormatList(valArray, lookupValue, context.PageWrite, searchMode < 0, matchMode, notFound, getResult);
						case -2:
						case 2:
							return DbiDbgHdr.ToCommit(valArray, lookupValue, context.PageWrite, searchMode < 0, false, matchMode, notFound, getResult);
						default:
							return TFlxFormulaErrorValue.ErrValue;
					}
				}

				if (retArray != null) getResult = i => columnFromArray(retArray, i);
				else getResult = i => getColumnValues(context.HeadersIndex, retAddr1.Chunk0, retAddr1.BotToUser, retAddr2.BotToUser, retAddr1.Thumbsup + i, stopOption, mode, i);

				switch (searchMode)
				{
					case -1:
					case 1:
						return EchoModule.EmitExit(valArray, lookupValue, context.PageWrite, searchMode < 0, matchMode, notFound, getResult);
					case -2:
					case 2:
						return EchoModule.Test2x1(valArray, lookupValue, context.PageWrite, searchMode < 0, false, matchMode, notFound, getResult);
					default:
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			// The two corners of a lookup reference must be on the same sheet before its size is
			// computed.
			if (valAddr1.Chunk0 != valAddr2.Chunk0) return TFlxFormulaErrorValue.ErrValue;
			int rowCount = valAddr2.BotToUser - valAddr1.BotToUser + 1;
			int colCount = valAddr2.Thumbsup - valAddr1.Thumbsup + 1;
			if (!GetValueText(rowCount, colCount, out vertical)) return TFlxFormulaErrorValue.ErrValue;
			int valCount = vertical ? rowCount : colCount;
			if (!CheckReturnSize(vertical, valCount, retAddr1, retAddr2, retArray)) return TFlxFormulaErrorValue.ErrValue;

			// The corners are passed by ref and may be reordered or clipped. The offsets below
			// therefore use the updated top-left.
			CheckIdWindow.GetPageRanges(ref valAddr1, ref valAddr2);

			if (vertical)
			{
				// Here i is an absolute sheet row. Subtracting the first lookup row turns it into
				// the offset into the return range. For example, lookup rows 10..14 with a match
				// at 12 give offset 2.
				if (retArray != null) getResult = i => rowFromArray(retArray, i - valAddr1.BotToUser);
				else getResult = i => getRowValues(context.HeadersIndex, retAddr1.Chunk0, retAddr1.BotToUser + i - valAddr1.BotToUser, retAddr1.Thumbsup, retAddr2.Thumbsup, stopOption, mode, i - valAddr1.BotToUser);

				switch (searchMode)
				{
					case -1:
					case 1:
						return DbiDbgHdr.GoToFile1(context.HeadersIndex, valAddr1.Chunk0, valAddr1.BotToUser, valAddr1.Thumbsup, valAddr2.BotToUser, valAddr2.Thumbsup, lookupValue, stopOption, mode, searchMode < 0, matchMode, notFound, getResult);
					case -2:
					case 2:
						return DbiDbgHdr.GetJoinClauses(context.HeadersIndex, valAddr1.Chunk0, valAddr1.BotToUser, valAddr1.Thumbsup, valAddr2.BotToUser, valAddr2.Thumbsup, lookupValue, stopOption, mode, searchMode < 0, false, matchMode, notFound, getResult);
					default:
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			if (retArray != null) getResult = i => columnFromArray(retArray, i - valAddr1.Thumbsup);
			else getResult = i => getColumnValues(context.HeadersIndex, retAddr1.Chunk0, retAddr1.BotToUser, retAddr2.BotToUser, retAddr1.Thumbsup + i - valAddr1.Thumbsup, stopOption, mode, i - valAddr1.Thumbsup);

			switch (searchMode)
			{
				case -1:
				case 1:
					return EchoModule.RunQuery(context.HeadersIndex, valAddr1.Chunk0, valAddr1.BotToUser, valAddr1.Thumbsup, valAddr2.BotToUser, valAddr2.Thumbsup, lookupValue, stopOption, mode, searchMode < 0, matchMode, notFound, getResult);
				case -2:
				case 2:
					return EchoModule.CreateWithTag(context.HeadersIndex, valAddr1.Chunk0, valAddr1.BotToUser, valAddr1.Thumbsup, valAddr2.BotToUser, valAddr2.Thumbsup, lookupValue, stopOption, mode, searchMode < 0, false, matchMode, notFound, getResult);
				default:
					return TFlxFormulaErrorValue.ErrValue;
			}
		}

		/// <summary>
		/// Returns false when the return range size differs from the lookup count along the search
		/// direction, or when a return reference spans two sheets.
		/// </summary>
		private static bool CheckReturnSize(bool vertical, int count, EventQuery retAddr1, EventQuery retAddr2, object[,] retArray)
		{
			if (vertical)
			{
				if (retArray != null)
				{
					if (retArray.GetLength(0) != count) return false;
				}
				else
				{
					if (retAddr1.Chunk0 != retAddr2.Chunk0) return false;
					if (retAddr2.BotToUser - retAddr1.BotToUser + 1 != count) return false;
				}
			}
			else if (retArray != null)
			{
				if (retArray.GetLength(1) != count) return false;
			}
			else
			{
				if (retAddr1.Chunk0 != retAddr2.Chunk0) return false;
				if (retAddr2.Thumbsup - retAddr1.Thumbsup + 1 != count) return false;
			}
			return true;
		}

		/// <summary>
		/// Sets the flag to true when the first dimension has more than one entry. The shape is
		/// valid only if the other dimension is exactly 1.
		/// </summary>
		private static bool GetValueText(int firstNumDim, int secondNumDim, out bool typeValueColumn)
		{
			if (firstNumDim > 1)
			{
				typeValueColumn = true;
				if (secondNumDim != 1) return false;
			}
			else
			{
				typeValueColumn = false;
				if (firstNumDim != 1) return false;
			}
			return true;
		}

	    internal override object HashSettings(BaseClass args, InsertMarker context, CastTask castTask, StopOption stopOption, MyEnum2 mode)
		{
            // The value variant returns cell contents, as a single value or as a row or column
            // array.
            return SmartBind(AllEscaped, args, context, stopOption, mode, false, GetColumnCells, GetRowCells, C2R, ER2C);
		}

	    internal override object SwapPoints(BaseClass args, InsertMarker context, StopOption stopOption, MyEnum2 mode)
	    {
            // The reference variant returns a cell reference or a pair of corner references. An
            // array return range is rejected with #VALUE! by A2R and A2C.
            return SmartBind(AllEscaped, args, context, stopOption, mode, false, GetColumnReference, GetRowReference, A2R, A2C);
	    }
	}
}

namespace FlexCel.Core
{
	internal class DummyTool : Evaluator
	{
		internal DummyTool(int BUFSIZE, SortHelpers activePane, ArrayWrapper evaluatorList)
			: base(BUFSIZE, activePane, evaluatorList)
		{

		}

		/// <summary>
		/// The match-position variant ignores the cells and returns the 1-based index of the match.
		/// </summary>
		private static object GetRowPosition(ExcelFile xls, int sheet, int row, int beginCol, int endCol, StopOption stopOption, MyEnum2 mode, int counter)
		{
			return counter + 1;
		}

		private static object ER2C(object[,] retArray, int valuesPos)
		{
			return valuesPos + 1;
		}

		private static object GetColumnPosition(ExcelFile xls, int sheet, int beginRow, int endRow, int col, StopOption stopOption, MyEnum2 mode, int counter)
		{
			return counter + 1;
		}

		private static object C2R(object[,] retArray, int valuesPos)
		{
			return valuesPos + 1;
		}

		internal override object HashSettings(BaseClass args, InsertMarker context, CastTask castTask, StopOption stopOption, MyEnum2 mode)
		{
			return FakeFileSystem.SmartBind(AllEscaped, args, context, stopOption, mode, true,
				GetColumnPosition, GetRowPosition, C2R, ER2C);
		}

	}
}
