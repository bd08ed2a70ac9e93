/*
 * Aggregates the cells of a range that a criterion accepts, optionally taking the numbers from a
 * second range at the same offsets. ExtensionBase.Evaluate gathers the arguments and runs once, or
 * once per position when an argument is an array. ReadCurrent unpacks the range references into
 * SearchForTab, which builds the matcher and lets TryPeek walk the stored cells. Each accepted
 * value reaches ClearRules with a flag telling whether it is a number, updating a shared
 * TValueAndCount that Provider turns into the result: an average in JsonObject and a sum in
 * Continue.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal abstract class ExtensionBase : DefaultImpl
    {
        #region Constants

        private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

        #endregion

        #region Abstract methods

        /// <summary>
        /// Called after the scan with the number of stored cells visited and the range's total cell
        /// count, before Provider reads area.
        /// </summary>
        protected abstract void IsBranch(long SampleCount, long goMax, ref TValueAndCount GuessedMethod, SpecBaseBase RelativePath);

        #endregion

        #region Constructors

        internal ExtensionBase(int tableCount, TParsedTokenKind selectAnother, TFunctionAndCache postCallback)
            : base(tableCount, selectAnother, postCallback)
        {
        }

        #endregion

        #region Final Methods

        internal override object Evaluate(TParsedTokenList channel, TFormulaCellContext selector, TRangeAggregator master, TEvalState command, TEvaluationId state)
        {
            ScriptResult secondRange = null;
            object[,] secondArray = null;
            // Restored in the finally block, so early returns and exceptions leave the caller's
            // setting intact.
            bool canApplyMoreThanWork = command.BusEvents;
            command.BusEvents = true;
            try
            {

                // With three or more arguments, the extra range is evaluated before the criterion
                // and the first range.
                if (FArgCount > 2)
                {
                    var propGet1 = CreateQuery(channel, selector, command, ref state, ref secondRange, out secondArray);
                    if (propGet1 != NoError)
                    {
                        return propGet1;
                    }
                }

                // Saved so that an error criterion can move the list back here; ErrNA follows if
                // Retrieve then fails.
                int col = channel.AssignTest();

                object prevValue = channel.EvaluateNext(selector, command, state);
                if (prevValue is TFlxFormulaErrorValue)
                {
                    channel.FillProperties(col);
                    if (!channel.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
                }

                ScriptResult firstRange = null;
                var ex = TParsedToken.DecompileNodes(channel, selector, command,
                    state, out firstRange, out object[,] firstArray, selector.CurrentSearch);
                if (ex != NoError) return ex;

                // Array results take the smallest row count and the smallest column count among
                // the arrays present, so a 3x2 first array and a 2x4 second array give 2x2.
                if (firstArray != null || secondArray != null)
                {
                    var rows = 0;
                    var cols = 0;
                    if (firstArray != null)
                    {
                        rows = firstArray.GetLength(0);
                        cols = firstArray.GetLength(1);
                    }
                    if (secondArray != null)
                    {
                        if (firstArray == null || secondArray.GetLength(0) < rows) rows = secondArray.GetLength(0);
                        if (firstArray == null || secondArray.GetLength(1) < cols) cols = secondArray.GetLength(1);
                    }

                    var result = new object[rows, cols];

                    var vals = prevValue as object[,];

                    for (var r = 0; r < rows; r++)
                    {
                        for (var c = 0; c < cols; c++)
                        {
                            bool firstArgArr;
                            var firstArg = TryCompare(firstArray, firstRange, result, r, c, out firstArgArr);
                            // A true flag skips this position, leaving result[r, c] as TryCompare
                            // left it.
                            if (firstArgArr) continue;

                            bool secondArgArr;
                            var secondArg = TryCompare(secondArray, secondRange, result, r, c, out secondArgArr);
                            if (secondArgArr) continue;
                            var val = prevValue;
                            if (vals != null)
                            {
                                if (vals.GetLength(0) == 1 && vals.GetLength(1) == 1)
                                    val = vals[0, 0];
                                else
                                {
                                    var a1 = r;
                                    var a2 = c;
                                    // When a single-row result is read against a single-column
                                    // criterion, or the reverse, the indices are swapped. With
                                    // rows = 1, cols = 3 and a 3x1 criterion, position (0, 2)
                                    // reads vals[2, 0], and positions outside vals get false.
                                    if (rows == 1 && vals.GetLength(1) == 1 || cols == 1 && vals.GetLength(0) == 1)
                                    {
                                        a1 = c;
                                        a2 = r;
                                    }
                                        
                                    if (a1 < vals.GetLength(0) && a2 < vals.GetLength(1))
                                        val = vals[a1, a2];
                                    else
                                        val = false;
                                }
                            }

                            result[r, c] = ReadCurrent(selector, command, state, secondArg, ref val, firstArg);

                        }
                    }
                    return result.SetFullName();
                }

                // Without arrays a single scan runs, and secondRange is still null when only two
                // arguments were given.
                return ReadCurrent(selector, command, state, secondRange, ref prevValue, firstRange);
            }

            finally
            {
                command.BusEvents = canApplyMoreThanWork;
            }
        }

        /// <summary>
        /// aBTable is the range whose cells are tested and fTable is the value range, with aBTable
        /// standing in when fTable is null; if either is static or has ReadAs other than 1, the
        /// result is ErrValue.
        /// </summary>
        private object ReadCurrent(TFormulaCellContext selector, TEvalState command, TEvaluationId state, ScriptResult fTable, ref object prevValue, ScriptResult aBTable)
        {
            if (aBTable.IsStaticResult() || aBTable.ReadAs != 1) return TFlxFormulaErrorValue.ErrValue;
            
            var valueTable = fTable == null ? aBTable : fTable;
            if (valueTable.IsStaticResult() || valueTable.ReadAs != 1) return TFlxFormulaErrorValue.ErrValue;

            object[,] OtherLevel;
            object[,] RRefs;
            // An array criterion gives a result of the same shape, with one full scan per element.
            if (TParsedToken.ExitSilent(prevValue, out OtherLevel, out RRefs))
            {
                for (int col1 = 0; col1 < OtherLevel.GetLength(0); col1++)
                {
                    for (int col2 = 0; col2 < OtherLevel.GetLength(1); col2++)
                    {
                        prevValue = TParsedToken.ReadFile(RRefs[col1, col2], selector.Dates1904);
                        // aBTable[0][0] supplies the workbook, sheet, first row and first column,
                        // aBTable[0][1] the last row and column, and valueTable[0][0] the top-left
                        // corner of the value range.
                        OtherLevel[col1, col2] = SearchForTab(aBTable[0][0].Defaulto, aBTable[0][0].FireMethod, aBTable[0][0].GetterRole, aBTable[0][0].Scrollable, aBTable[0][1].GetterRole, aBTable[0][1].Scrollable, valueTable[0][0].Defaulto, valueTable[0][0].FireMethod, valueTable[0][0].GetterRole, valueTable[0][0].Scrollable, prevValue, command, state);
                    }
                }
                return OtherLevel.SetFullName();
            }


            prevValue = TParsedToken.ReadFile(prevValue, selector.Dates1904);
            return SearchForTab(aBTable[0][0].Defaulto, aBTable[0][0].FireMethod, aBTable[0][0].GetterRole, aBTable[0][0].Scrollable, aBTable[0][1].GetterRole, aBTable[0][1].Scrollable, valueTable[0][0].Defaulto, valueTable[0][0].FireMethod, valueTable[0][0].GetterRole, valueTable[0][0].Scrollable, prevValue, command, state);
        }

        /// <summary>
        /// Matches each stored cell of row1..row2 by col1..col2 against a matcher built from number
        /// and accumulates the results through TryPeek, then calls IsBranch and Provider.
        /// </summary>
        internal object SearchForTab(ExcelFile selectedTable, int sheet1, int row1, int col1, int row2, int col2, ExcelFile otherTable, int sheet2, int otherRow1, int otherCol1, object number, TEvalState command, TEvaluationId state)
        {
            int diagLev = 0;
            TParsedToken.RunTests(ref diagLev, ref diagLev, ref row1, ref col1, ref row2, ref col2);
            var area = new TValueAndCount(0, 0);
            var opTemp = SpecBaseBase.VisitNew(number, -1, true);
            // Any difference in workbook, sheet or top-left corner means values are read from
            // otherTable instead of from the tested cell.
            var isDifferentRange = selectedTable != otherTable || sheet1 != sheet2 || row1 != otherRow1 || col1 != otherCol1;
            long callCount = 0;
            int rows2 = selectedTable.GetRowCount(sheet1);

          
            TryPeek(selectedTable, sheet1, row1, col1, row2, col2, otherTable, sheet2, otherRow1, otherCol1, command, state, ref area, isDifferentRange, ref callCount, rows2, opTemp);

            // Counted in long because 1048576 rows by 16384 columns is 17179869184 cells, which is
            // beyond int.
            IsBranch(callCount, (row2 - row1 + 1L) * (col2 - col1 + 1), ref area, opTemp);
            return Provider(area);
        }

        /// <summary>
        /// Walks each row's stored cells from the highest column down, so empty cells cost nothing.
        /// callCount grows for every stored cell in range, matched or not, and command.StateDef
        /// stops the scan with area only partly filled.
        /// </summary>
        protected void TryPeek(ExcelFile selectedTable, int sheet1, int row1, int col1, int row2, int col2, ExcelFile otherTable, int sheet2, int otherRow1, int otherCol1, TEvalState command, TEvaluationId state, ref TValueAndCount area, bool isDifferentRange, ref long callCount, int rows2, SpecBaseBase opTemp)
        {
            // If the matcher accepts an empty value and the values come from another range, cells
            // that are empty in the tested range but stored in the value range must count too; the
            // second loop of each row adds them.
            bool isInverted = isDifferentRange && opTemp.WriteDouble(null);

            for (int row = row1; row <= row2; row++)
            {
                if (row > rows2) break;


                for (var index = selectedTable.ColToIndex(sheet1, row, col2); index > 0; index--)
                {

                    int TableCol = selectedTable.ColFromIndex(sheet1, row, index);
                    if (TableCol > col2 || TableCol == 0) continue;
                    if (TableCol < col1) break;

                    callCount = callCount + 1;

                    object number = TParsedToken.ReadFile(selectedTable.Adjust(sheet1, row, TableCol, index, command, state),
                        selectedTable.OptionsDates1904);

                    if (command.StateDef)
                        return;

                    if (!opTemp.WriteDouble(number)) continue;

                    TFlxFormulaErrorValue ex;

                    TCellType nType;
                    double result;
                    // Example: with the tested range starting at row 2, column 1 and the values at
                    // row 10, column 4, a match at row 3, column 2 reads row 11, column 5.
                    if (isDifferentRange)
                        result = otherTable.UpdateQuery(sheet2, otherRow1 + row - row1, otherCol1 + TableCol - col1, -1, command, state, out nType, out ex);
                    else
                        result = TExcelTypes.CreateBundle(number, out nType, out ex);

                    if (command.StateDef)
                        return;

                    // Non-numeric matches still arrive here, flagged false, so each subclass
                    // decides whether they count.
                    ClearRules(result, nType == TCellType.Number, ref area);

                }


                if (!isInverted) continue;

                // Last column of the value range on the corresponding row.
                int flippedTableCol = otherCol1 + col2 - col1;
                for (var index = otherTable.ColToIndex(sheet2, otherRow1 + row - row1, flippedTableCol); index > 0; index--)
                {
                    int flippedCol = otherTable.ColFromIndex(sheet2, otherRow1 + row - row1, index);
                    if (flippedCol > flippedTableCol || flippedCol == 0) continue; // We are looping through all the table because maybe the cell is not in order, and we might have missed it.


                    if (flippedCol < otherCol1) break; //Quick break.

                    // Maps the value column back onto the tested range to check whether the first
                    // loop already met a stored cell there.
                    int index2 = selectedTable.ColToIndex(sheet1, row, col1 + flippedCol - otherCol1);
                    if (selectedTable.ColFromIndex(sheet1, row, index2) == col1 + flippedCol - otherCol1) continue; //we already processed this cell.

                    callCount = callCount + 1;
                    var result = otherTable.UpdateQuery(sheet2, otherRow1 + row - row1, flippedCol, index, command, state, out TCellType nType, out TFlxFormulaErrorValue ex);
                    if (command.StateDef) return;

                    ClearRules(result, nType == TCellType.Number, ref area);

                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Averages the numeric matches: 2, 4 and 9 give Value 15 over Count 3, so 5, and no numeric
    /// match gives ErrDiv0.
    /// </summary>
    internal class JsonObject : ExtensionBase

    {
        #region Constructors

        internal JsonObject(int tableCount, TParsedTokenKind calendarName, TFunctionAndCache KeystoreName)
            : base(tableCount, calendarName, KeystoreName)
        {
        }

        #endregion

        #region Overriden methods

        protected override void ClearRules(double number, bool nType, ref TValueAndCount area)
        {
            if (nType)
            {
                area.Value = area.Value + number;
                area.Count = area.Count + 1;
            }
        }

        protected override void IsBranch(long extend, long probablyWin, ref TValueAndCount logOffset, SpecBaseBase commentStr)
        {
        }

        protected override object Provider(TValueAndCount sum8)
        {
            if (sum8.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0;
            return sum8.Value / sum8.Count;
        }

        #endregion
    }

    /// <summary>
    /// Sums the numeric matches into Value only, leaving Count untouched, and returns that sum.
    /// </summary>
    internal class Continue : Workspace
    {
        #region Constructors

        internal Continue(int tableCount, TParsedTokenKind calendarName, TFunctionAndCache KeystoreName)
            : base(tableCount, calendarName, KeystoreName, 1)
        {
        }

        #endregion

        #region Overriden methods
        protected override void ClearRules(double slevel, bool pretty, ref TValueAndCount text)
        {
            if (pretty)
            {
                text.Value = text.Value + slevel;
            }
        }

        protected override void GetBehaviors(long count, long total, ref TValueAndCount area, int firstIndex, int secondIndex, BindableBase criteria)
        {
        }

        protected override object Provider(TValueAndCount caret)
        {
            return caret.Value;
        }

        #endregion
    }
}
