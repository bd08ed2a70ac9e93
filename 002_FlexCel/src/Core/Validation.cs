/*
 * Implements three formula functions as function tokens: a lookup that returns entries from a
 * parallel range or array, a lookup that can split one block into search and result parts, and an
 * aggregate selected by a function number. SelectorButton sends both its value form (Evaluate) and
 * its reference form (ReadResolution) through AddTarget. The two forms differ only in the
 * callbacks they pass, which turn a found position into either cell values or cell references.
 * Optional arguments are read before the required ones, so the order of the EvaluateNext and
 * FirstReadMore calls in AddTarget follows the argument count and must not be reordered.
 */
using System;
using System.Text;

namespace FlexCel.Core
{
	internal class SelectorButton: TFunctionToken
	{
		internal SelectorButton(int argCount, TParsedTokenKind funcData, TFunctionAndCache tokenInfo): base(argCount, funcData, tokenInfo) {}

		/// <summary>
		/// Reads the cells from col1 to col2 on one row. A single cell comes back as a plain value,
		/// not a 1x1 array. For example, col1 = 2 and col2 = 4 gives a 1x3 array.
		/// </summary>
		private static object GetRowValues(ExcelFile xls, int sheet, int row, int col1, int col2, TEvalState ctx, TEvaluationId cache, int index)
		{
			if (col1 == col2)
			{
				return xls.Adjust(sheet, row, col1, -1, ctx, cache);
			}

			object[,] values = new object[1, col2 - col1 + 1];

			for (int col = col1; col <= col2; col++)
			{
				values[0, col - col1] = xls.Adjust(sheet, row, col, -1, ctx, cache);
			}
			return values;
		}

		/// <summary>
		/// Takes one row of an in-memory array. A one-column array yields the bare element,
		/// matching how GetRowValues treats a one-cell span.
		/// </summary>
		private static object GetArrayRow(object[,] source, int row)
		{
			int colCount = source.GetLength(1);
			if (colCount == 1)
			{
				return source[row, 0];
			}

			object[,] values = new object[1, colCount];
			for (int col = 0; col < colCount; col++)
			{
				values[0, col] = source[row, col];
			}
			return values;
		}

		/// <summary>
		/// This is the column counterpart of GetRowValues. Rows row1 to row2 become an Nx1 array,
		/// or a plain value when row1 equals row2.
		/// </summary>
		private static object GetColumnValues(ExcelFile xls, int sheet, int row1, int row2, int col, TEvalState ctx, TEvaluationId cache, int index)
		{
			if (row1 == row2)
			{
				return xls.Adjust(sheet, row1, col, -1, ctx, cache);
			}

			object[,] values = new object[row2 - row1 + 1, 1];

			for (int row = row1; row <= row2; row++)
			{
				values[row - row1, 0] = xls.Adjust(sheet, row, col, -1, ctx, cache);
			}
			return values;
		}

		private static object GetArrayColumn(object[,] source, int col)
		{
			int rowCount = source.GetLength(0);
			if (rowCount == 1)
			{
				return source[0, col];
			}

			object[,] values = new object[rowCount, 1];
			for (int row = 0; row < rowCount; row++)
			{
				values[row, 0] = source[row, col];
			}
			return values;
		}

		/// <summary>
		/// Returns the matching cells as references rather than values: one TCellRef for a single
		/// cell, otherwise a two-element array holding the first and last corners.
		/// </summary>
		private static object GetRowReference(ExcelFile xls, int sheet, int row, int col1, int col2, TEvalState ctx, TEvaluationId cache, int index)
		{
			if (col1 == col2)
			{
				return new TCellRef(xls, sheet, row, col1);
			}
			return new TCellRef[]{new TCellRef(xls, sheet, row, col1), new TCellRef(xls, sheet, row, col2)};
		}

		/// <summary>
		/// When the return argument is an array there are no cells to refer to, so the reference
		/// form yields #VALUE.
		/// </summary>
		private static object NoArrayRowReference(object[,] source, int row)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}

		private static object GetColumnReference(ExcelFile xls, int sheet, int row1, int row2, int col, TEvalState ctx, TEvaluationId cache, int index)
		{
			if (row1 == row2)
			{
				return new TCellRef(xls, sheet, row1, col);
			}
			return new TCellRef[]{new TCellRef(xls, sheet, row1, col), new TCellRef(xls, sheet, row2, col)};
		}

		private static object NoArrayColumnReference(object[,] source, int col)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}

		/// <summary>
		/// Every argument-format failure returns an error value rather than throwing. The four
		/// callbacks decide what a hit produces, so the same search code serves both the value form
		/// and the reference form.
		/// </summary>
		public static object AddTarget(int argCount, TParsedTokenList args, TFormulaCellContext funcData, TEvalState ctx, TEvaluationId cache, bool isMatch, Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, object> getColumn, Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, object> getRow, Func<object[,], int, object> getArrayColumn, Func<object[,], int, object> getArrayRow)
		{
			// These defaults apply when an optional argument is absent, or when its value is a
			// DatabaseOpener. Otherwise an out-of-range number gives #VALUE.
			int searchMode = 1;
			int matchMode = 0;
			object notFound = TFlxFormulaErrorValue.ErrNA;
			// With isMatch set there is no not-found argument and no separate return argument. The
			// optional modes therefore sit two places lower: search mode is read when argCount > 3
			// and match mode when argCount > 2.
			int offset = isMatch ? 2: 0;

			if (argCount > 5 - offset)
			{
				object searchModeArg = args.EvaluateNext(funcData, ctx, cache);
				if (searchModeArg is TFlxFormulaErrorValue) {return searchModeArg;}

				if (!(searchModeArg is DatabaseOpener))
				{
					if (!TParsedToken.SpecTestSub(searchModeArg, out searchMode, out TFlxFormulaErrorValue searchModeErr)) {return searchModeErr;}
					// Only -2, -1, 1 and 2 are accepted as search modes. The sign is passed on as
					// the reverse flag (searchMode < 0), and the magnitude picks which search
					// routine runs below.
					if (searchMode > 2 || searchMode < -2) {return TFlxFormulaErrorValue.ErrValue;}
					if (searchMode == 0) {return TFlxFormulaErrorValue.ErrValue;}
				}
			}

			if (argCount > 4 - offset)
			{
				object matchModeArg = args.EvaluateNext(funcData, ctx, cache);
				if (matchModeArg is TFlxFormulaErrorValue) {return matchModeArg;}

				if (!(matchModeArg is DatabaseOpener))
				{
					if (!TParsedToken.SpecTestSub(matchModeArg, out matchMode, out TFlxFormulaErrorValue matchModeErr)) {return matchModeErr;}
					// Match mode must lie in -1..2 before it is cast to LogOnModel.
					if (matchMode > 2 || matchMode < -1) {return TFlxFormulaErrorValue.ErrValue;}
				}
			}

			LogOnModel matchKind = (LogOnModel)matchMode;

			if (argCount > 3 && !isMatch)
			{
				notFound = args.EvaluateNext(funcData, ctx, cache);
				if (notFound is TFlxFormulaErrorValue) {return notFound;}
				if (notFound is DatabaseOpener) {notFound = TFlxFormulaErrorValue.ErrNA;}
			}

			// Runs even when the default #N/A is kept, so the fallback value always passes through
			// ReadFile with the workbook's date system.
			notFound = TParsedToken.ReadFile(notFound, funcData.Dates1904);

			TCellRef returnFirst = null;
			TCellRef returnLast = null;
			object[,] returnArray = null;

			if (!isMatch)
			{
				// A result other than 255 is an error and becomes the function's result. When the
				// argument is a range, both corners must lie on the same workbook object
				// (Defaulto) and the same sheet (FireMethod).
				TFlxFormulaErrorValue returnErr = TParsedToken.FirstReadMore(args, funcData, ctx, cache, out returnFirst, out returnLast, out returnArray, TFlxFormulaErrorValue.ErrValue, true, false, true);
				if (returnErr != (TFlxFormulaErrorValue)255) {return returnErr;}

				if (returnFirst != null)
				{
					if (!ReferenceEquals(returnFirst.Defaulto, returnLast.Defaulto) || returnFirst.FireMethod != returnLast.FireMethod) {return TFlxFormulaErrorValue.ErrValue;}
				}
			}

			TCellRef lookupFirst = null;
			TCellRef lookupLast = null;
			object[,] lookupArray = null;

			TFlxFormulaErrorValue lookupErr = TParsedToken.FirstReadMore(args, funcData, ctx, cache, out lookupFirst, out lookupLast, out lookupArray, TFlxFormulaErrorValue.ErrValue, true, false, true);
			if (lookupErr != (TFlxFormulaErrorValue)255) {return lookupErr;}

			if (lookupFirst != null)
			{
				if (!ReferenceEquals(lookupFirst.Defaulto, lookupLast.Defaulto) || lookupFirst.FireMethod != lookupLast.FireMethod) {return TFlxFormulaErrorValue.ErrValue;}
				// Corners written bottom first, as in A3:A1, are put in order before the counts
				// and offsets below are taken from them.
				TCellRef corner = lookupFirst;
				lookupFirst = new TCellRef(corner.Defaulto, corner.ProgramStart, corner.FireMethod, Math.Min(corner.GetterRole, lookupLast.GetterRole), Math.Min(corner.Scrollable, lookupLast.Scrollable));
				lookupLast = new TCellRef(lookupLast.Defaulto, lookupLast.ProgramStart, lookupLast.FireMethod, Math.Max(corner.GetterRole, lookupLast.GetterRole), Math.Max(corner.Scrollable, lookupLast.Scrollable));
			}

			// For the match form the lookup range doubles as the return range, so a hit is read
			// from the searched cells themselves.
			if (isMatch)
			{
				returnFirst = lookupFirst;
				returnLast = lookupLast;
				returnArray = lookupArray;
			}

			object lookupValue = args.EvaluateNext(funcData, ctx, cache);
			if (lookupValue is TFlxFormulaErrorValue) {return lookupValue;}

			bool vertical;
			if (lookupArray != null)
			{
				// The array path indexes the return data by the 0-based position i of the hit
				// within lookupArray.
				if (!GetOrientation(lookupArray.GetLength(0), lookupArray.GetLength(1), out vertical)) {return TFlxFormulaErrorValue.ErrValue;}

				int arrayCount = vertical ? lookupArray.GetLength(0) : lookupArray.GetLength(1);
				// Only the length along the search direction is compared. A vertical lookup can
				// therefore return several columns: with a lookup of A1:A5 and a return of B1:D5,
				// each hit yields a 1x3 row.
				if (!SizeMatches(vertical, arrayCount, returnFirst, returnLast, returnArray)) {return TFlxFormulaErrorValue.ErrValue;}

				if (vertical)
				{
					// Modes 1 and -1 call one routine, and modes 2 and -2 call another routine
					// with an extra false flag. In both cases the sign of the mode is passed as
					// the reverse flag.
					switch (searchMode)
					{
						case -1:
						case 1:
							if (returnArray != null)
							{
								return TreeNode.AbsoluteUrls(lookupArray, lookupValue, funcData.Dates1904, searchMode < 0, matchKind, notFound, (int i) => getArrayRow(returnArray, i));
							}
							return TreeNode.AbsoluteUrls(lookupArray, lookupValue, funcData.Dates1904, searchMode < 0, matchKind, notFound, (int i) => getRow(funcData.Workbook, returnFirst.FireMethod, returnFirst.GetterRole + i, returnFirst.Scrollable, returnLast.Scrollable, ctx, cache, i));

						case -2:
						case 2:
							if (returnArray != null)
							{
								return TreeNode.TimeInsert(lookupArray, lookupValue, funcData.Dates1904, searchMode < 0, false, matchKind, notFound, (int i) => getArrayRow(returnArray, i));
							}
							return TreeNode.TimeInsert(lookupArray, lookupValue, funcData.Dates1904, searchMode < 0, false, matchKind, notFound, (int i) => getRow(funcData.Workbook, returnFirst.FireMethod, returnFirst.GetterRole + i, returnFirst.Scrollable, returnLast.Scrollable, ctx, cache, i));

						default:
							return TFlxFormulaErrorValue.ErrValue;
					}
				}

				switch (searchMode)
				{
					case -1:
					case 1:
						if (returnArray != null)
						{
							return TrieNode.RoundtripCode(lookupArray, lookupValue, funcData.Dates1904, searchMode < 0, matchKind, notFound, (int i) => getArrayColumn(returnArray, i));
						}
						return TrieNode.RoundtripCode(lookupArray, lookupValue, funcData.Dates1904, searchMode < 0, matchKind, notFound, (int i) => getColumn(funcData.Workbook, returnFirst.FireMethod, returnFirst.GetterRole, returnLast.GetterRole, returnFirst.Scrollable + i, ctx, cache, i));

					case -2:
					case 2:
						if (returnArray != null)
						{
							return TrieNode.TextResource(lookupArray, lookupValue, funcData.Dates1904, searchMode < 0, false, matchKind, notFound, (int i) => getArrayColumn(returnArray, i));
						}
						return TrieNode.TextResource(lookupArray, lookupValue, funcData.Dates1904, searchMode < 0, false, matchKind, notFound, (int i) => getColumn(funcData.Workbook, returnFirst.FireMethod, returnFirst.GetterRole, returnLast.GetterRole, returnFirst.Scrollable + i, ctx, cache, i));

					default:
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			// For the range path, the counts below come from the corners, which were put in order
			// above.
			if (lookupFirst.FireMethod != lookupLast.FireMethod) {return TFlxFormulaErrorValue.ErrValue;}

			int rowCount = lookupLast.GetterRole - lookupFirst.GetterRole + 1;
			int colCount = lookupLast.Scrollable - lookupFirst.Scrollable + 1;
			if (!GetOrientation(rowCount, colCount, out vertical)) {return TFlxFormulaErrorValue.ErrValue;}

			int rangeCount = vertical ? rowCount : colCount;
			if (!SizeMatches(vertical, rangeCount, returnFirst, returnLast, returnArray)) {return TFlxFormulaErrorValue.ErrValue;}

			TParsedToken.ToEditSpan(ref lookupFirst, ref lookupLast);

			if (vertical)
			{
				switch (searchMode)
				{
					case -1:
					case 1:
						if (returnArray != null)
						{
							// Here the callback receives the absolute row of the hit and converts
							// it to an offset. For example, a lookup over rows 10 to 14 with a hit
							// on row 12 gives offset 2, so the value is read from returnFirst's
							// row + 2.
							return TreeNode.FindFieldProps(funcData.Workbook, lookupFirst.FireMethod, lookupFirst.GetterRole, lookupFirst.Scrollable, lookupLast.GetterRole, lookupLast.Scrollable, lookupValue, ctx, cache, searchMode < 0, matchKind, notFound, (int row) => getArrayRow(returnArray, row - lookupFirst.GetterRole));
						}
						return TreeNode.FindFieldProps(funcData.Workbook, lookupFirst.FireMethod, lookupFirst.GetterRole, lookupFirst.Scrollable, lookupLast.GetterRole, lookupLast.Scrollable, lookupValue, ctx, cache, searchMode < 0, matchKind, notFound, (int row) => getRow(funcData.Workbook, returnFirst.FireMethod, returnFirst.GetterRole + row - lookupFirst.GetterRole, returnFirst.Scrollable, returnLast.Scrollable, ctx, cache, row - lookupFirst.GetterRole));

					case -2:
					case 2:
						if (returnArray != null)
						{
							return TreeNode.Matching(funcData.Workbook, lookupFirst.FireMethod, lookupFirst.GetterRole, lookupFirst.Scrollable, lookupLast.GetterRole, lookupLast.Scrollable, lookupValue, ctx, cache, searchMode < 0, false, matchKind, notFound, (int row) => getArrayRow(returnArray, row - lookupFirst.GetterRole));
						}
						return TreeNode.Matching(funcData.Workbook, lookupFirst.FireMethod, lookupFirst.GetterRole, lookupFirst.Scrollable, lookupLast.GetterRole, lookupLast.Scrollable, lookupValue, ctx, cache, searchMode < 0, false, matchKind, notFound, (int row) => getRow(funcData.Workbook, returnFirst.FireMethod, returnFirst.GetterRole + row - lookupFirst.GetterRole, returnFirst.Scrollable, returnLast.Scrollable, ctx, cache, row - lookupFirst.GetterRole));

					default:
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			// This is the horizontal counterpart: the callback receives the absolute column of the
			// hit, and it is offset from lookupFirst's column in the same way.
			switch (searchMode)
			{
				case -1:
				case 1:
					if (returnArray != null)
					{
						return TrieNode.Adjust(funcData.Workbook, lookupFirst.FireMethod, lookupFirst.GetterRole, lookupFirst.Scrollable, lookupLast.GetterRole, lookupLast.Scrollable, lookupValue, ctx, cache, searchMode < 0, matchKind, notFound, (int col) => getArrayColumn(returnArray, col - lookupFirst.Scrollable));
					}
					return TrieNode.Adjust(funcData.Workbook, lookupFirst.FireMethod, lookupFirst.GetterRole, lookupFirst.Scrollable, lookupLast.GetterRole, lookupLast.Scrollable, lookupValue, ctx, cache, searchMode < 0, matchKind, notFound, (int col) => getColumn(funcData.Workbook, returnFirst.FireMethod, returnFirst.GetterRole, returnLast.GetterRole, returnFirst.Scrollable + col - lookupFirst.Scrollable, ctx, cache, col - lookupFirst.Scrollable));

				case -2:
				case 2:
					if (returnArray != null)
					{
						return TrieNode.GetScale(funcData.Workbook, lookupFirst.FireMethod, lookupFirst.GetterRole, lookupFirst.Scrollable, lookupLast.GetterRole, lookupLast.Scrollable, lookupValue, ctx, cache, searchMode < 0, false, matchKind, notFound, (int col) => getArrayColumn(returnArray, col - lookupFirst.Scrollable));
					}
					return TrieNode.GetScale(funcData.Workbook, lookupFirst.FireMethod, lookupFirst.GetterRole, lookupFirst.Scrollable, lookupLast.GetterRole, lookupLast.Scrollable, lookupValue, ctx, cache, searchMode < 0, false, matchKind, notFound, (int col) => getColumn(funcData.Workbook, returnFirst.FireMethod, returnFirst.GetterRole, returnLast.GetterRole, returnFirst.Scrollable + col - lookupFirst.Scrollable, ctx, cache, col - lookupFirst.Scrollable));

				default:
					return TFlxFormulaErrorValue.ErrValue;
			}
		}

		/// <summary>
		/// Checks that the return data has as many entries as the lookup along the search
		/// direction. When the return argument is a range, its corners must also be on one sheet.
		/// The other dimension is not checked.
		/// </summary>
		private static bool SizeMatches(bool vertical, int count, TCellRef first, TCellRef last, object[,] values)
		{
			if (vertical)
			{
				if (values != null)
				{
					if (values.GetLength(0) != count) {return false;}
				}
				else
				{
					if (first.FireMethod != last.FireMethod) {return false;}
					if (last.GetterRole - first.GetterRole + 1 != count) {return false;}
				}
			}
			else if (values != null)
			{
				if (values.GetLength(1) != count) {return false;}
			}
			else
			{
				if (first.FireMethod != last.FireMethod) {return false;}
				if (last.Scrollable - first.Scrollable + 1 != count) {return false;}
			}
			return true;
		}

		/// <summary>
		/// More than one row means vertical, and then exactly one column is required. Otherwise the
		/// data is horizontal and must be exactly one row. So 5x1 is vertical, 1x4 and 1x1 are
		/// horizontal, and 3x2 fails, which the caller turns into #VALUE.
		/// </summary>
		private static bool GetOrientation(int rowCount, int colCount, out bool vertical)
		{
			if (rowCount > 1)
			{
				vertical = true;
				if (colCount != 1) {return false;}
				return true;
			}

			vertical = false;
			if (rowCount != 1) {return false;}
			return true;
		}

		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext funcData, TRangeAggregator action, TEvalState ctx, TEvaluationId cache)
		{
			return AddTarget(FArgCount, args, funcData, ctx, cache, false, new Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, object>(GetColumnValues), new Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, object>(GetRowValues), new Func<object[,], int, object>(GetArrayColumn), new Func<object[,], int, object>(GetArrayRow));
		}

		internal override object ReadResolution(TParsedTokenList args, TFormulaCellContext funcData, TEvalState ctx, TEvaluationId cache)
		{
			return AddTarget(FArgCount, args, funcData, ctx, cache, false, new Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, object>(GetColumnReference), new Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, object>(GetRowReference), new Func<object[,], int, object>(NoArrayColumnReference), new Func<object[,], int, object>(NoArrayRowReference));
		}
	}

	internal class MessageHandler: TFunctionToken
	{
		internal MessageHandler(int argCount, TParsedTokenKind funcData, TFunctionAndCache tokenInfo): base(argCount, funcData, tokenInfo) {}

		/// <summary>
		/// The result argument is read first because it is the last argument. With only two
		/// arguments, the single block is later split into a search part and a result part.
		/// </summary>
		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext funcData, TRangeAggregator action, TEvalState ctx, TEvaluationId cache)
		{
			TCellRef resultFirst = null;
			TCellRef resultLast = null;
			object[,] resultArray = null;

			if (FArgCount > 2)
			{
				TFlxFormulaErrorValue resultErr = TParsedToken.SetFontFamily(args, funcData, ctx, cache, out resultFirst, out resultLast, out resultArray, TFlxFormulaErrorValue.ErrNA, true);
				if (resultErr != (TFlxFormulaErrorValue)255) {return resultErr;}

				if (resultFirst != null)
				{
					if (!ReferenceEquals(resultFirst.Defaulto, resultLast.Defaulto) || resultFirst.FireMethod != resultLast.FireMethod) {return TFlxFormulaErrorValue.ErrValue;}
				}
			}

			TCellRef lookupFirst = null;
			TCellRef lookupLast = null;
			object[,] lookupArray = null;

			TFlxFormulaErrorValue lookupErr = TParsedToken.SetFontFamily(args, funcData, ctx, cache, out lookupFirst, out lookupLast, out lookupArray, TFlxFormulaErrorValue.ErrNA, true);
			if (lookupErr != (TFlxFormulaErrorValue)255) {return lookupErr;}

			if (lookupFirst != null)
			{
				if (!ReferenceEquals(lookupFirst.Defaulto, lookupLast.Defaulto) || lookupFirst.FireMethod != lookupLast.FireMethod) {return TFlxFormulaErrorValue.ErrValue;}
			}

			if (FArgCount <= 2)
			{
				SplitLookupArray(ref lookupArray, ref resultArray);
				SplitLookupRange(ref lookupFirst, ref lookupLast, ref resultFirst, ref resultLast);
			}

			object lookupValue = args.EvaluateNext(funcData, ctx, cache);
			if (lookupValue is TFlxFormulaErrorValue) {return lookupValue;}

			object position = null;
			if (lookupArray != null)
			{
				// Both search calls are given 1 as their mode argument. A position is expected as
				// a 1-based int: anything else that is not an error gives #VALUE, and index
				// converts it to 0-based.
				position = TagController.Disconnected(lookupArray, lookupValue, 1, funcData.Dates1904);
			}
			else
			{
				position = TagController.DownloadBytes(lookupFirst.Defaulto, lookupFirst.FireMethod, lookupFirst.GetterRole, lookupFirst.Scrollable, lookupLast.GetterRole, lookupLast.Scrollable, lookupValue, 1, ctx, cache, true);
			}

			if (position is TFlxFormulaErrorValue) {return position;}
			if (!(position is int)) {return TFlxFormulaErrorValue.ErrValue;}

			int index = (int)position - 1;

			if (resultArray != null)
			{
				// A result array with at most one row is walked along its columns. A taller array
				// must be a single column, or the result is #N/A. A position beyond the result's
				// length also gives #N/A.
				bool horizontal = false;
				int count = resultArray.GetLength(0);
				if (count <= 1)
				{
					count = resultArray.GetLength(1);
					horizontal = true;
				}
				else if (resultArray.GetLength(1) != 1)
				{
					return TFlxFormulaErrorValue.ErrNA;
				}

				if (index < 0 || index >= count) {return TFlxFormulaErrorValue.ErrNA;}

				if (horizontal) {return resultArray[0, index];}
				return resultArray[index, 0];
			}

			// A single-row result range steps along columns, and a single-column range steps along
			// rows. A one-cell range counts as a row. A block with several rows and columns gives
			// #N/A. The index is not checked against the range size here.
			int row = resultFirst.GetterRole;
			int col = resultFirst.Scrollable;
			if (resultFirst.GetterRole == resultLast.GetterRole)
			{
				col += index;
			}
			else if (resultFirst.Scrollable == resultLast.Scrollable)
			{
				row += index;
			}
			else
			{
				return TFlxFormulaErrorValue.ErrNA;
			}

			return resultFirst.Defaulto.Adjust(resultFirst.FireMethod, row, col, -1, ctx, cache);
		}

		/// <summary>
		/// Searches the first line along the longer side and takes results from the last line. Ties
		/// go to rows, and both parts are stored as 1xN rows. For a 5x2 array, column 0 is searched
		/// and column 1 is returned. For a 2x5 array, row 0 is searched and row 1 is returned.
		/// </summary>
		private static void SplitLookupArray(ref object[,] lookupArray, ref object[,] resultArray)
		{
			if (lookupArray == null) {return;}

			int dimension = 1;
			int lastIndex = lookupArray.GetLength(0);
			if (lastIndex >= lookupArray.GetLength(1))
			{
				dimension = 0;
				lastIndex = lookupArray.GetLength(1);
			}

			object[,] searchValues = new object[1, lookupArray.GetLength(dimension)];
			resultArray = new object[1, lookupArray.GetLength(dimension)];

			if (dimension == 0)
			{
				for (int i = 0; i < lookupArray.GetLength(dimension); i++)
				{
					searchValues[0, i] = lookupArray[i, 0];
					resultArray[0, i] = lookupArray[i, lastIndex - 1];
				}
			}
			else
			{
				for (int i = 0; i < lookupArray.GetLength(dimension); i++)
				{
					searchValues[0, i] = lookupArray[0, i];
					resultArray[0, i] = lookupArray[lastIndex - 1, i];
				}
			}

			lookupArray = searchValues;
		}

		/// <summary>
		/// Splits the block the same way as SplitLookupArray, using absolute spans so corner order
		/// does not matter. Take A1:C10: the row span 9 is at least the column span 2, so the
		/// result becomes C1:C10 and the lookup is narrowed to A1:A10 by changing lookupLast in
		/// place.
		/// </summary>
		private static void SplitLookupRange(ref TCellRef lookupFirst, ref TCellRef lookupLast, ref TCellRef resultFirst, ref TCellRef resultLast)
		{
			if (lookupFirst == null) {return;}

			if (Math.Abs(lookupLast.GetterRole - lookupFirst.GetterRole) >= Math.Abs(lookupLast.Scrollable - lookupFirst.Scrollable))
			{
				resultFirst = new TCellRef(lookupFirst.Defaulto, lookupFirst.ProgramStart, lookupFirst.FireMethod, lookupFirst.GetterRole, lookupLast.Scrollable);
				resultLast = new TCellRef(lookupFirst.Defaulto, lookupFirst.ProgramStart, lookupFirst.FireMethod, lookupLast.GetterRole, lookupLast.Scrollable);
				lookupLast.Scrollable = lookupFirst.Scrollable;
				return;
			}

			resultFirst = new TCellRef(lookupFirst.Defaulto, lookupFirst.ProgramStart, lookupFirst.FireMethod, lookupLast.GetterRole, lookupFirst.Scrollable);
			resultLast = new TCellRef(lookupFirst.Defaulto, lookupFirst.ProgramStart, lookupFirst.FireMethod, lookupLast.GetterRole, lookupLast.Scrollable);
			lookupLast.GetterRole = lookupFirst.GetterRole;
		}
	}

	internal sealed class NullStatement: OneController
	{
		internal NullStatement(int argCount, TParsedTokenKind funcData, TFunctionAndCache tokenInfo): base(argCount, funcData, tokenInfo, 1, false, false) {}

		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext funcData, TRangeAggregator action, TEvalState ctx, TEvaluationId cache)
		{
			// The position recorded here is handed back to FillProperties after the skip, so the
			// arguments passed over can still be read by GetDirective.
			int startPosition = args.AssignTest();

			for (int i = ProtectionNone; i < FArgCount; i++)
			{
				// Skips the arguments that follow the function number. If the list runs out, the
				// result is #N/A.
				if (!args.Retrieve()) {return TFlxFormulaErrorValue.ErrNA;}
			}

			object functionArg = args.EvaluateNext(funcData, ctx, cache);
			if (functionArg is TFlxFormulaErrorValue) {return functionArg;}

			// The function number must convert to an int. If it does not, the conversion error is
			// returned.
			if (!TParsedToken.WriteZero(functionArg, out int functionNumber, out TFlxFormulaErrorValue functionErr)) {return functionErr;}

			args.FillProperties(startPosition);

			// The aggregate runs on a derived state with UriTemplate set. The outer ctx is also
			// passed on to GetDirective.
			TEvalState subtotalCtx = ctx.ApplyBinding();
			subtotalCtx.UriTemplate = true;
			subtotalCtx.Unwrappers = false;

			// Numbers above 100 select the same function with Unwrappers set. For example, 109
			// becomes 9 with Unwrappers true, while 9 keeps it false.
			if (functionNumber > 100)
			{
				functionNumber -= 100;
				subtotalCtx.Unwrappers = true;
			}

			// After the 100 offset is removed, anything above 11 is rejected. For example, 112
			// becomes 12, which gives #VALUE.
			if (functionNumber > 11) {return TFlxFormulaErrorValue.ErrValue;}

			return GetDirective(args, funcData, ctx, ref cache, functionNumber, subtotalCtx);
		}
	}
}
