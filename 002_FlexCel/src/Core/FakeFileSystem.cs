/*
 * Evaluates a lookup over a one-row or one-column range. Arguments are read from the last one back
 * to the first: the optional search mode, match mode and not-found value are checked, and the
 * lookup range's orientation and length are matched against the return range. A search routine is
 * then picked by search mode and handed a getResult callback that maps a position in the lookup
 * range to a result. FakeFileSystem supplies callbacks that read cell values (Evaluate) or build
 * cell references (ReadResolution). DummyTool supplies callbacks that return the 1-based position,
 * with matchOnly set so no return range is read.
 */
using System;

// ReSharper disable InconsistentNaming
namespace FlexCel.Core
{
	internal class FakeFileSystem : TFunctionToken
	{
		/// <summary>
		/// Value that GetStackValue's result is compared against; any other result is returned at
		/// once as the error.
		/// </summary>
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal FakeFileSystem(int INIT_NUM_SIZE, TParsedTokenKind activePane, TFunctionAndCache evaluatorList)
			: base(INIT_NUM_SIZE, activePane, evaluatorList)
		{
			
		}

		/// <summary>
		/// Reads the return column slice for one match over rows beginRow..endRow of column col:
		/// one row gives that cell's value, more rows give an N×1 array, e.g. rows 2..4 give a 3×1
		/// array.
		/// </summary>
		private static object GetColumnCells(ExcelFile xls, int sheet, int beginRow, int endRow, int col, TEvalState stopOption, TEvaluationId mode, int index)
		{
			if (beginRow == endRow)
			{
                return xls.Adjust(sheet, beginRow, col, -1, stopOption, mode);
			}

			else
			{
				object[,] retArray = new object[endRow - beginRow + 1, 1];
				for (int i = beginRow; i <= endRow; i++)
				{
					retArray[i - beginRow, 0] = xls.Adjust(sheet, i, col, -1, stopOption, mode);
				}
				return retArray;
			}
		}

		/// <summary>
		/// Takes row valuesPos of an in-memory return array for vertical lookups: a one-column
		/// array yields the bare element, a wider one a 1×N copy of that row.
		/// </summary>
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

		/// <summary>
		/// Row counterpart of GetColumnCells: one column gives the cell's value, several give a 1×N
		/// array of row row from beginCol to endCol.
		/// </summary>
		private static object GetRowCells(ExcelFile xls, int sheet, int row, int beginCol, int endCol, TEvalState stopOption, TEvaluationId mode, int index)
		{
			if (beginCol == endCol)
			{
                return xls.Adjust(sheet, row, beginCol, -1, stopOption, mode);
			}

			else
			{
				object[,] retArray = new object[1, endCol - beginCol + 1 ];
				for (int i = beginCol; i <= endCol; i++)
				{
					retArray[0, i - beginCol] = xls.Adjust(sheet, row, i, -1, stopOption, mode);
				}
				return retArray;
			}
		}

		/// <summary>
		/// Takes column valuesPos of an in-memory return array for horizontal lookups: a one-row
		/// array yields the bare element, a taller one an N×1 copy of that column.
		/// </summary>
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


		/// <summary>
		/// Reference form used by ReadResolution: a single cell gives one TCellRef, a wider span
		/// gives the references of its two end cells.
		/// </summary>
		private static object GetRowReference(ExcelFile xls, int sheet, int row, int beginCol, int endCol, TEvalState stopOption, TEvaluationId mode, int index)
		{
			if (beginCol == endCol)
			{
				return new TCellRef(xls, sheet, row, beginCol);
			}

			return new TCellRef[] { new TCellRef(xls, sheet, row, beginCol), new TCellRef(xls, sheet, row, endCol) };
		}

		private static object A2C(object[,] retArray, int valuesPos)
		{
		//intentionally fail
			return TFlxFormulaErrorValue.ErrValue;
		}

		private static object GetColumnReference(ExcelFile xls, int sheet, int beginRow, int endRow, int col, TEvalState stopOption, TEvaluationId mode, int index)
		{
			if (beginRow == endRow)
			{
				return new TCellRef(xls, sheet, beginRow, col);
			}

			return new TCellRef[] { new TCellRef(xls, sheet, beginRow, col), new TCellRef(xls, sheet, endRow, col) };
		}

		private static object A2R(object[,] retArray, int valuesPos)
		{
		//intentionally fail
			return TFlxFormulaErrorValue.ErrValue;
		}

		/// <summary>
		/// Shared engine whose four callbacks decide what a found position turns into. With
		/// matchOnly both argument thresholds drop by two, no not-found value or return range is
		/// read, and the lookup range is reused as the return range.
		/// </summary>
		public static object Unsubscribe(int argCount, TParsedTokenList args, TFormulaCellContext context, TEvalState stopOption, TEvaluationId mode, bool matchOnly,
			Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, object> getColumnValues,
			Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, object> getRowValues,
			Func<object[,], int, object> columnFromArray,
			Func<object[,], int, object> rowFromArray)
		{
			// Defaults kept when an argument is absent or is a ServiceAdded value: search mode 1,
			// match mode 0 and #N/A when nothing matches.
			int searchMode = 1;
			int matchModeValue = 0;
			object notFound = TFlxFormulaErrorValue.ErrNA;
			int skippedArgs = matchOnly ? 2 : 0;

			// Arguments are consumed from the last one backwards, so with six arguments (four when
			// matchOnly) the search mode is read first.
			if (argCount > 5 - skippedArgs)
			{
				object eSearchMode = args.EvaluateNext(context, stopOption, mode);
				if (eSearchMode is TFlxFormulaErrorValue) return eSearchMode;
				if (!(eSearchMode is ServiceAdded))
				{
					if (!TParsedToken.SpecTestSub(eSearchMode, out searchMode, out TFlxFormulaErrorValue ffe)) return ffe;
					// Only -2, -1, 1 and 2 pass: values beyond ±2 and zero are rejected.
					if (searchMode > 2 || searchMode < -2) return TFlxFormulaErrorValue.ErrValue;
					if (searchMode == 0) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			if (argCount > 4 - skippedArgs)
			{
				object eMatchMode = args.EvaluateNext(context, stopOption, mode);
				if (eMatchMode is TFlxFormulaErrorValue) return eMatchMode;
				if (!(eMatchMode is ServiceAdded))
				{
					if (!TParsedToken.SpecTestSub(eMatchMode, out matchModeValue, out TFlxFormulaErrorValue ffe)) return ffe;
					// Match mode must lie in -1..2 before it is cast to HtmlResponse.
					if (matchModeValue > 2 || matchModeValue < -1) return TFlxFormulaErrorValue.ErrValue;
				}
			}
			HtmlResponse matchMode = (HtmlResponse)matchModeValue;

			if (argCount > 3 && !matchOnly)
			{
				notFound = args.EvaluateNext(context, stopOption, mode);
				if (notFound is TFlxFormulaErrorValue) return notFound;
				if (notFound is ServiceAdded) notFound = TFlxFormulaErrorValue.ErrNA;
			}
			notFound = TParsedToken.ReadFile(notFound, context.Dates1904);

			TCellRef retAddr1 = null;
			TCellRef retAddr2 = null;
			object[,] retArray = null;
			if (!matchOnly)
			{
				// The return range arrives either as two corner references or as an array; corners
				// that differ in Defaulto or in sheet (FireMethod) are rejected.
				TFlxFormulaErrorValue retErr = TParsedToken.GetStackValue(args, context, stopOption, mode, out retAddr1, out retAddr2, out retArray, TFlxFormulaErrorValue.ErrValue, true, false, true);
				if (retErr != NoError) return retErr;
				if (retAddr1 != null)
				{
					if (!ReferenceEquals(retAddr1.Defaulto, retAddr2.Defaulto) || retAddr1.FireMethod != retAddr2.FireMethod) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			TCellRef valAddr1 = null;
			TCellRef valAddr2 = null;
			object[,] valArray = null;
			TFlxFormulaErrorValue valErr = TParsedToken.GetStackValue(args, context, stopOption, mode, out valAddr1, out valAddr2, out valArray, TFlxFormulaErrorValue.ErrValue, true, false, true);
			if (valErr != NoError) return valErr;
			if (valAddr1 != null && valAddr2 != null)
			{
				if (!ReferenceEquals(valAddr1.Defaulto, valAddr2.Defaulto) || valAddr1.FireMethod != valAddr2.FireMethod) return TFlxFormulaErrorValue.ErrValue;
				// Corners written bottom first, as in A3:A1, are put in order before the counts
				// and offsets below are taken from them.
				TCellRef corner = valAddr1;
				// Each rebuilt corner keeps its own Defaulto, ProgramStart and FireMethod; only
				// GetterRole (row) and Scrollable (column) are sorted into min and max.
				valAddr1 = new TCellRef(corner.Defaulto, corner.ProgramStart, corner.FireMethod, Math.Min(corner.GetterRole, valAddr2.GetterRole), Math.Min(corner.Scrollable, valAddr2.Scrollable));
				valAddr2 = new TCellRef(valAddr2.Defaulto, valAddr2.ProgramStart, valAddr2.FireMethod, Math.Max(corner.GetterRole, valAddr2.GetterRole), Math.Max(corner.Scrollable, valAddr2.Scrollable));
			}

			// The lookup range is reused as the return range, so the callbacks see the lookup
			// range's own cells or array.
			if (matchOnly)
			{
				retAddr1 = valAddr1;
				retAddr2 = valAddr2;
				retArray = valArray;
			}

			// The lookup value is the first argument, so it is read last.
			object lookupValue = args.EvaluateNext(context, stopOption, mode);
			if (lookupValue is TFlxFormulaErrorValue) return lookupValue;

			bool vertical;
			Func<int, object> getResult;
			if (valArray != null)
			{
				// GetValueText fixes the orientation; a lookup array with several rows and several
				// columns fails here.
				if (!GetValueText(valArray.GetLength(0), valArray.GetLength(1), out vertical)) return TFlxFormulaErrorValue.ErrValue;
				int count = vertical ? valArray.GetLength(0) : valArray.GetLength(1);
				// E.g. a 5×1 lookup array needs a return range with 5 rows; its width is not
				// compared, so one match can return a whole row.
				if (!CheckReturnSize(vertical, count, retAddr1, retAddr2, retArray)) return TFlxFormulaErrorValue.ErrValue;

				if (vertical)
				{
					// Here i is the 0-based index into the lookup array, so it is added to the
					// return range's top row or used directly as the array row.
					if (retArray != null) getResult = i => rowFromArray(retArray, i);
					else getResult = i => getRowValues(context.Workbook, retAddr1.FireMethod, retAddr1.GetterRole + i, retAddr1.Scrollable, retAddr2.Scrollable, stopOption, mode, i);

					// Search modes ±1 and ±2 go to different search routines; searchMode < 0 tells
					// the routine which sign was given.
					switch (searchMode)
					{
						case -1:
						case 1:
							return DbiDbgHdr.FormatList(valArray, lookupValue, context.Dates1904, searchMode < 0, matchMode, notFound, getResult);
						case -2:
						case 2:
							return DbiDbgHdr.ToCommit(valArray, lookupValue, context.Dates1904, searchMode < 0, false, matchMode, notFound, getResult);
						default:
							return TFlxFormulaErrorValue.ErrValue;
					}
				}

				// Horizontal case: i selects a return column, and each result spans all rows of
				// the return range.
				if (retArray != null) getResult = i => columnFromArray(retArray, i);
				else getResult = i => getColumnValues(context.Workbook, retAddr1.FireMethod, retAddr1.GetterRole, retAddr2.GetterRole, retAddr1.Scrollable + i, stopOption, mode, i);

				switch (searchMode)
				{
					case -1:
					case 1:
						return EchoModule.EmitExit(valArray, lookupValue, context.Dates1904, searchMode < 0, matchMode, notFound, getResult);
					case -2:
					case 2:
						return EchoModule.Test2x1(valArray, lookupValue, context.Dates1904, searchMode < 0, false, matchMode, notFound, getResult);
					default:
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			if (valAddr1.FireMethod != valAddr2.FireMethod) return TFlxFormulaErrorValue.ErrValue;
			// Counts come from the sorted corners, e.g. A2:A6 gives rowCount 5 and colCount 1, so
			// the range is vertical.
			int rowCount = valAddr2.GetterRole - valAddr1.GetterRole + 1;
			int colCount = valAddr2.Scrollable - valAddr1.Scrollable + 1;
			if (!GetValueText(rowCount, colCount, out vertical)) return TFlxFormulaErrorValue.ErrValue;
			int valCount = vertical ? rowCount : colCount;
			if (!CheckReturnSize(vertical, valCount, retAddr1, retAddr2, retArray)) return TFlxFormulaErrorValue.ErrValue;

			// The size checks above use the corners as they stood before this call; the lambdas
			// below capture the variable valAddr1 itself, so they see whatever this call leaves in
			// it.
			TParsedToken.GetPageRanges(ref valAddr1, ref valAddr2);

			if (vertical)
			{
				// In reference form i is an absolute sheet row, so the lookup range's top row is
				// subtracted: with lookup rows 3..7 and a hit at row 5, offset 2 picks the third
				// row of the return range.
				if (retArray != null) getResult = i => rowFromArray(retArray, i - valAddr1.GetterRole);
				else getResult = i => getRowValues(context.Workbook, retAddr1.FireMethod, retAddr1.GetterRole + i - valAddr1.GetterRole, retAddr1.Scrollable, retAddr2.Scrollable, stopOption, mode, i - valAddr1.GetterRole);

				switch (searchMode)
				{
					case -1:
					case 1:
						return DbiDbgHdr.GoToFile1(context.Workbook, valAddr1.FireMethod, valAddr1.GetterRole, valAddr1.Scrollable, valAddr2.GetterRole, valAddr2.Scrollable, lookupValue, stopOption, mode, searchMode < 0, matchMode, notFound, getResult);
					case -2:
					case 2:
						return DbiDbgHdr.GetJoinClauses(context.Workbook, valAddr1.FireMethod, valAddr1.GetterRole, valAddr1.Scrollable, valAddr2.GetterRole, valAddr2.Scrollable, lookupValue, stopOption, mode, searchMode < 0, false, matchMode, notFound, getResult);
					default:
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			// Same conversion for columns: i minus the lookup range's first column gives the
			// return column offset.
			if (retArray != null) getResult = i => columnFromArray(retArray, i - valAddr1.Scrollable);
			else getResult = i => getColumnValues(context.Workbook, retAddr1.FireMethod, retAddr1.GetterRole, retAddr2.GetterRole, retAddr1.Scrollable + i - valAddr1.Scrollable, stopOption, mode, i - valAddr1.Scrollable);

			switch (searchMode)
			{
				case -1:
				case 1:
					return EchoModule.RunQuery(context.Workbook, valAddr1.FireMethod, valAddr1.GetterRole, valAddr1.Scrollable, valAddr2.GetterRole, valAddr2.Scrollable, lookupValue, stopOption, mode, searchMode < 0, matchMode, notFound, getResult);
				case -2:
				case 2:
					return EchoModule.CreateWithTag(context.Workbook, valAddr1.FireMethod, valAddr1.GetterRole, valAddr1.Scrollable, valAddr2.GetterRole, valAddr2.Scrollable, lookupValue, stopOption, mode, searchMode < 0, false, matchMode, notFound, getResult);
				default:
					return TFlxFormulaErrorValue.ErrValue;
			}
		}

		/// <summary>
		/// The return range must span as many rows (vertical) or columns (horizontal) as the lookup
		/// range has cells, and references must also lie on one sheet; the other dimension is not
		/// compared.
		/// </summary>
		private static bool CheckReturnSize(bool vertical, int count, TCellRef retAddr1, TCellRef retAddr2, object[,] retArray)
		{
			if (vertical)
			{
				if (retArray != null)
				{
					if (retArray.GetLength(0) != count) return false;
				}
				else
				{
					if (retAddr1.FireMethod != retAddr2.FireMethod) return false;
					if (retAddr2.GetterRole - retAddr1.GetterRole + 1 != count) return false;
				}
			}
			else if (retArray != null)
			{
				if (retArray.GetLength(1) != count) return false;
			}
			else
			{
				if (retAddr1.FireMethod != retAddr2.FireMethod) return false;
				if (retAddr2.Scrollable - retAddr1.Scrollable + 1 != count) return false;
			}
			return true;
		}

		/// <summary>
		/// More than one row means vertical and needs exactly one column; otherwise exactly one row
		/// is needed and the range is horizontal, so a single cell counts as horizontal and a 0-row
		/// range fails.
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

	    internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context, TRangeAggregator castTask, TEvalState stopOption, TEvaluationId mode)
		{
            // Value form: results are read from cells or copied out of the return array.
            return Unsubscribe(FArgCount, args, context, stopOption, mode, false, GetColumnCells, GetRowCells, C2R, ER2C);
		}

	    internal override object ReadResolution(TParsedTokenList args, TFormulaCellContext context, TEvalState stopOption, TEvaluationId mode)
	    {
            // Reference form: results are cell references, and an array return range yields
            // #VALUE! through A2R and A2C.
            return Unsubscribe(FArgCount, args, context, stopOption, mode, false, GetColumnReference, GetRowReference, A2R, A2C);
	    }
	}
}

namespace FlexCel.Core
{
	/// <summary>
	/// Position-only variant: calls CtorDelegate.Unsubscribe with matchOnly set, and each callback
	/// turns the 0-based position it is given into a 1-based one.
	/// </summary>
	internal class DummyTool : TFunctionToken
	{
		internal DummyTool(int BUFSIZE, TParsedTokenKind activePane, TFunctionAndCache evaluatorList)
			: base(BUFSIZE, activePane, evaluatorList)
		{

		}

		private static object GetRowPosition(ExcelFile xls, int sheet, int row, int beginCol, int endCol, TEvalState stopOption, TEvaluationId mode, int counter)
		{
			// counter is the 0-based offset within the lookup range, so its third cell yields 3.
			return counter + 1;
		}

		private static object ER2C(object[,] retArray, int valuesPos)
		{
			return valuesPos + 1;
		}

		private static object GetColumnPosition(ExcelFile xls, int sheet, int beginRow, int endRow, int col, TEvalState stopOption, TEvaluationId mode, int counter)
		{
			return counter + 1;
		}

		private static object C2R(object[,] retArray, int valuesPos)
		{
			return valuesPos + 1;
		}

		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context, TRangeAggregator castTask, TEvalState stopOption, TEvaluationId mode)
		{
			return CtorDelegate.Unsubscribe(FArgCount, args, context, stopOption, mode, true,
				GetColumnPosition, GetRowPosition, C2R, ER2C);
		}

	}
}
