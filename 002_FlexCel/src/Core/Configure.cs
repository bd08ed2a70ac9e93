/*
 * Counts cells reported as empty over a range of sheets, rows and columns, for use in formula
 * evaluation. Variable scans each row's stored cells and caches the resulting FakePublisher in the
 * workbook's PropertyTable, keyed on all bounds plus compiled, so a repeated call for the same
 * range reads the cached value. Diagnostics combines two such results, and ComputeFuture counts
 * the nulls in an array argument.
 */
namespace FlexCel.Core
{
    internal class Configure : HoganCompiler
    {
        /// <summary>
        /// Marker compared against the error reported for each cell, so a real
        /// TFlxFormulaErrorValue is never mistaken for "no error".
        /// </summary>
        private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

        /// <summary>
        /// Shared instance, so callers need not allocate one.
        /// </summary>
        internal static readonly Configure ZeroPad = new Configure();

        internal override object Variable(VarReader args, int sheet1, int sheet2, int row1, int col1, int row2, int col2, MethodSymbols compiled, Evaluator ev)
        {
            // The bounds are passed by ref, so any change made here feeds both the cache key and
            // the loops below.
            IsReferenced(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);

            FakePublisher fe;
            WithSym32 key = new WithSym32(sheet1, sheet2, row1, col1, row2, col2, compiled);
            // On a cache miss the count is computed and then stored with SetBreakpoint; on a hit
            // fe is returned unchanged.
            if (!args.SavedHomePath.PropertyTable.PrePost(ThreadSafeList.ProtocolOn, key, out fe))
            {
                long count = 0;

                for (int sheet = sheet1; sheet <= sheet2; sheet++)
                {
                    int rowCountForSheet = args.SavedHomePath.GetRowCount(sheet);
                    for (int r = row1; r <= row2; r++)
                    {
                        // Rows beyond the sheet's row count hold nothing, so the scan of this
                        // sheet stops there.
                        if (r > rowCountForSheet) break;
                        // Hidden rows are skipped only when compiled.SourceVar is set.
                        if (!compiled.SourceVar || !args.SavedHomePath.GetRowHidden(sheet, r))
                        {
                            // Walks the row's cell indexes from the one for col2 down to 1. For
                            // example, with col1 = 2 and col2 = 5 and stored columns 1, 3 and 7,
                            // index 3 (column 7) is skipped, column 3 is checked, and column 1
                            // ends the loop.
                            for (int i = args.SavedHomePath.ColToIndex(sheet, r, col2); i > 0; i--)
                            {
                                int c = args.SavedHomePath.ColFromIndex(sheet, r, i);
                                if (c > col2 || c == 0) continue;
                                if (c < col1) break; //we have passed the range.

                                TCellType cType;
                                TFlxFormulaErrorValue err;
                                args.SavedHomePath.IsAliasUsed(sheet, r, c, i, compiled, ev, out cType, out err);
                                // When compiled.SingleInstance is false, a cell is checked even if
                                // it carries an error.
                                if (err == NoError || !compiled.SingleInstance)
                                {
                                    // This early ErrNA return is never cached, so the range is
                                    // scanned again on the next call.
                                    if (compiled.StateVariables) return TFlxFormulaErrorValue.ErrNA;
                                    if (cType == TCellType.Empty) count++;
                                }
                            }
                        }
                    }
                }
                fe = new FakePublisher(0, count);
                args.SavedHomePath.PropertyTable.SetBreakpoint(ThreadSafeList.ProtocolOn, key, fe);
            }
            return fe;
        }

        /// <summary>
        /// Errors win, left before right; a null side yields the other side, and any other
        /// non-FakePublisher operand gives ErrValue.
        /// </summary>
        internal override object Diagnostics(object left, object right, bool useNumericFunctions)
        {
            if (left is TFlxFormulaErrorValue) return left;
            if (right is TFlxFormulaErrorValue) return right;

            FakePublisher l = left as FakePublisher;
            FakePublisher r = right as FakePublisher;

            if (l == null)
            {
                if (left == null) return right;
                return TFlxFormulaErrorValue.ErrValue;
            }

            if (r == null)
            {
                if (right == null) return left;
                return TFlxFormulaErrorValue.ErrValue;
            }

            return l.GetColorBgra(r);
        }

        internal override object ComputeFuture(object[,] val)
        {
            FakePublisher ret = new FakePublisher(0, 0);
            for (int r = 0; r < val.GetLength(0); r++)
            {

                for (int c = 0; c < val.GetLength(1); c++)
                {
                    // In an array argument only empty entries add to the count; other values are
                    // ignored.
                    if (val[r, c] == null) ret.ParameterType++;
                }

            }
            return ret;
        }
    }
}
