using System;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	///	Message class for RANK functions.
	/// </summary>
	internal sealed class CompileSym : TFunctionToken
	{
        /// <summary>
        /// True => tied values get the average of their ranks.
        /// </summary>
        private readonly bool averageRank;

        /// <summary>
        /// Creates a new CompileSym.
        /// </summary>
        /// <param name="par">AtParam used to evaluate the instruction.</param>
        /// <param name="par2">Text for the dependency tree.</param>
        /// <param name="caller">Object that called the function. You can call back to this object.</param>
        /// <param name="ato">True => tied values get the average of their ranks.</param>
        internal CompileSym(int par, TParsedTokenKind par2, TFunctionAndCache caller, bool ato)
            : base(par, par2, caller)
        {
            this.averageRank = ato;
        }

		/// <summary>
		///		Evaluates the function and returns its result.
		/// </summary>
		internal override object Evaluate(TParsedTokenList pn, TFormulaCellContext am, TRangeAggregator si, TEvalState ls, TEvaluationId watcher)
		{
			// Zero means descending order, matching the order rule in AddAssignment; it stays 0
			// when the optional order argument is absent.
			int section = 0;

			// Arguments are popped in reverse, so the optional third argument (order) is read
			// before the range and the number.
			if(FArgCount > 2)
			{
				object request = pn.EvaluateNext(am, ls, watcher);
				if(request is TFlxFormulaErrorValue) return request;

				TFlxFormulaErrorValue baseline;
                if (!TParsedToken.SpecTestSub(request, out section, out baseline)) return baseline;
			}

            ParserService list;
            object[,] arrayValues;
            TFlxFormulaErrorValue rangeError = TParsedToken.WarnFormat(pn, am, ls, watcher, out list, out arrayValues, TFlxFormulaErrorValue.ErrNA, false, true, true);
            // 255 is the value for "no error"; any other value is a real error and is passed
            // straight back.
            if (rangeError != ((TFlxFormulaErrorValue)255)) return rangeError;
            // A range argument that yields no reference list cannot be ranked, so a missing list
            // gives #REF!.
            if (list == null) return TFlxFormulaErrorValue.ErrRef;

			object obj = pn.EvaluateNext(am, ls, watcher);
			if (obj is TFlxFormulaErrorValue) return obj;

            double value;
			if (!TParsedToken.TryHandleChar(obj, out value, am.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            // ties counts cells equal to the number; rank starts at 1 and grows once for every
            // cell that ranks ahead of it.
            long ties = 0;
            long rank = 1;
            for (int k = 0; k < list.PaddingLeft; k++)
            {
                TCellRef[] range = list[k];
                // Only entries holding exactly two corners are treated as ranges; any other shape
                // is skipped without error.
                if (range.Length != 2) continue;
                // A reference whose two corners point at different files is rejected with #REF!.
                if (range[0].Defaulto != range[1].Defaulto) return TFlxFormulaErrorValue.ErrRef;

                TFlxFormulaErrorValue countError = AddAssignment(range[0].Defaulto, range[0].FireMethod, range[1].FireMethod, range[0].GetterRole, range[0].Scrollable, range[1].GetterRole, range[1].Scrollable, value, section, ls, watcher, ref ties, ref rank);
                if (countError != ((TFlxFormulaErrorValue)255)) return countError;
            }

            // With no equal value anywhere in the ranges the number is not in the list, so the
            // result is #N/A.
            if (ties > 0)
            {
                // Averaged ties give the mean of the tied positions: rank 3 with 2 ties gives 3 +
                // (2 - 1) / 2 = 3.5, the mean of positions 3 and 4.
                if (this.averageRank) return rank + (ties - 1) / 2d;
                return (double)rank;
            }
            return TFlxFormulaErrorValue.ErrNA;
		}

        /// <summary>
        ///		Counts the values in a range that are equal to a number, and the ones that rank ahead of it.
        /// </summary>
        /// <param name="xls">Excel file.</param>
        /// <param name="sheet1">First sheet.</param>
        /// <param name="sheet2">Last sheet.</param>
        /// <param name="row1">First row.</param>
        /// <param name="col1">First column.</param>
        /// <param name="row2">Last row.</param>
        /// <param name="col2">Last column.</param>
        /// <param name="number">Number to rank.</param>
        /// <param name="order">0 to rank in descending order, any other value to rank in ascending order.</param>
        /// <param name="proxy">Proxy used to read the cells.</param>
        /// <param name="watcher">Watcher used to read the cells.</param>
        /// <param name="ties">Incremented for every value equal to the number.</param>
        /// <param name="rank">Incremented for every value that ranks ahead of the number.</param>
        internal static TFlxFormulaErrorValue AddAssignment(ExcelFile xls, int sheet1, int sheet2, int row1, int col1, int row2, int col2, double number, int order, TEvalState proxy, TEvaluationId watcher, ref long ties, ref long rank)
        {
            // Bounds are normalized before looping, so every loop below runs from the lower bound
            // up to the upper one.
            TParsedToken.SendRunnerPage(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);

            for (int rows = sheet1; rows <= sheet2; rows++)
            {
                // Rows beyond the last used row of a sheet hold no values, which lets the row loop
                // stop early.
                int maxrow = xls.GetRowCount(rows);

                for (int curcol = row1; curcol <= row2; curcol++)
                {
                    if (curcol > maxrow) break;

                    // Columns are walked from the highest stored index down to 1, so only cells
                    // that exist are visited.
                    for (int index = xls.ColToIndex(rows, curcol, col2); index > 0; index--)
                    {
                        int column = xls.ColFromIndex(rows, curcol, index);
                        // Cells to the right of the range, or with column 0, are skipped; the scan
                        // goes on with lower indexes.
                        if (column > col2 || column == 0) continue;
                        // Since indexes go down, a column left of the range means no later cell in
                        // this row can be inside it.
                        if (column < col1) break;

                        object value = TParsedToken.ReadFile(xls.Adjust(rows, curcol, column, index, proxy, watcher), xls.OptionsDates1904);
                        // The first error value found in any cell stops the count and becomes the
                        // result.
                        if (value is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)value;
                        // Only numeric cells take part; text, booleans and empty cells are
                        // ignored.
                        if (value is double)
                        {
                            double num = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                            if (num == number)
                            {
                                ties++;
                            }
                            else if (num < number && order != 0)
                            {
                                rank++;
                            }
                            else if (num > number && order == 0)
                            {
                                rank++;
                            }
                        }
                    }
                }
            }
            // 255 signals success to the caller, which compares against the same value.
            return (TFlxFormulaErrorValue)255;
        }

    }

    /// <summary>
    /// Message for PERCENTRANK()
    /// </summary>
    internal sealed class TheVarExpr : TFunctionToken
    {
        /// <summary>
        /// Creates a new TheVarExpr.
        /// </summary>
        /// <param name="par">AtParam used to evaluate the instruction.</param>
        /// <param name="par2">Text for the dependency tree.</param>
        /// <param name="caller">Object that called the function. You can call back to this object.</param>
        internal TheVarExpr(int par, TParsedTokenKind par2, TFunctionAndCache caller)
            : base(par, par2, caller)
        {
        }

        /// <summary>
        ///		Evaluates the function and returns its result.
        /// </summary>
        internal override object Evaluate(TParsedTokenList pn, TFormulaCellContext am, TRangeAggregator si, TEvalState ls, TEvaluationId watcher)
        {
            // Default significance is 3 digits when the optional third argument is absent.
            int section = 3;

            if (FArgCount > 2)
            {
                object request = pn.EvaluateNext(am, ls, watcher);
                if (request is TFlxFormulaErrorValue) return request;

                TFlxFormulaErrorValue baseline;
                if (!TParsedToken.SpecTestSub(request, out section, out baseline)) return baseline;

                // A significance below 1 gives #NUM!.
                if (section < 1) return TFlxFormulaErrorValue.ErrNum;
            }
            object obj = pn.EvaluateNext(am, ls, watcher);
            if (obj is TFlxFormulaErrorValue) return obj;

            double value;
            if (!TParsedToken.TryHandleChar(obj, out value, am.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            // The significance argument was popped first, so the number is read next and the list
            // last.
            return NoLayoutsTest(value, section, pn, am, new ModelDto2(value), ls, watcher);
        }

        private object NoLayoutsTest(double scaleFactor, double section, TParsedTokenList expressionEvaluatorStack, TFormulaCellContext IStackSaver, ModelDto2 ICellScanner, TEvalState InodeWalker, TEvaluationId richTextEditor)
        {
            object obj = expressionEvaluatorStack.EvaluateNextWith(IStackSaver, ICellScanner, InodeWalker, richTextEditor);
            object[,] array = obj as object[,];
            // An array result is first converted through the scanner built from the number being
            // ranked.
            if (array != null)
            {
                obj = ICellScanner.Test1747Case2(array);
            }
            if (obj is TFlxFormulaErrorValue)
            {
                return obj;
            }
            if (obj != null)
            {
                OffOnConverter text = obj as OffOnConverter;
                if (text == null)
                {
                    // A result that is neither an error nor the expected list type gives #N/A.
                    return TFlxFormulaErrorValue.ErrNA;
                }
                return text.ValueTypes(scaleFactor, section);
            }
            // A null result gives 0.
            return 0d;
        }
    }

    /// <summary>
    /// Message for ADDRESS()
    /// </summary>
    internal sealed class OidExtensions : TFunctionToken
    {
        /// <summary>
        /// Creates a new OidExtensions.
        /// </summary>
        /// <param name="par">AtParam used to evaluate the instruction.</param>
        /// <param name="par2">Text for the dependency tree.</param>
        /// <param name="caller">Object that called the function. You can call back to this object.</param>
        internal OidExtensions(int par, TParsedTokenKind par2, TFunctionAndCache caller)
            : base(par, par2, caller)
        {
        }

        /// <summary>
        ///		Evaluates the function and returns its result.
        /// </summary>
        internal override object Evaluate(TParsedTokenList pn, TFormulaCellContext am, TRangeAggregator si, TEvalState ls, TEvaluationId watcher)
        {
            // Defaults for row, column, abs_num, a1 and sheet_text; they are used when trailing
            // arguments are absent.
            object[] args = new object[] { 0, 0, 1, true, string.Empty };

            return DeployElevated(pn, am, ls, watcher, FArgCount, ref args,
                new TArrayArgKind[] { TArrayArgKind.Correct, TArrayArgKind.Correct, TArrayArgKind.Correct, TArrayArgKind.Brtrue, TArrayArgKind.HttpPortJson }, false);

        }

        protected override object SetPinvokeMap(TFormulaCellContext am, object[] args)
        {
            return ExitSilent(am, (int)args[0], (int)args[1], (int)args[2], (bool)args[3], (string)args[4]);
        }

        private static object ExitSilent(TFormulaCellContext CalcEngine, int row, int col, int absNum, bool a1Style, string sheetName)
        {

            if (FlxConsts.Definition == TExcelVersion.v97_2003)
            {
                // The 97-2003 format accepts abs_num 1 to 8; values 5 to 8 fold back onto 1 to 4
                // below.
                if (absNum <= 0 || absNum > 8) return TFlxFormulaErrorValue.ErrValue;
            }
            else
            {
                if (absNum <= 0 || absNum > 4) return TFlxFormulaErrorValue.ErrValue;
            }

            // This maps 1..8 onto 1..4, so 6 becomes (6 - 1) % 4 + 1 = 2.
            absNum = (absNum - 1) % 4 + 1;

            // The bound is Max_Columns + 1, so the largest value accepted is one past that
            // constant.
            if (col <= 0 || col > FlxConsts.Max_Columns + 1) return TFlxFormulaErrorValue.ErrValue;
            if (row <= 0 || row > FlxConsts.Max_Rows + 1) return TFlxFormulaErrorValue.ErrValue;

            // abs_num 1 and 2 make the row absolute, and the odd values 1 and 3 make the column
            // absolute.
            TCellAddress tCellAddress = new TCellAddress(sheetName, row, col, absNum <= 2, (absNum & 1) != 0);
            if (a1Style) return tCellAddress.CellRef;
            // The R1C1 form is built relative to (-1, -1).
            return tCellAddress.CellRefR1C1(-1, -1);

        }
    }
}
