/*
 * Computes a logical OR over worksheet ranges and arrays. OnFailed scans a range of cells, Recall
 * scans an in-memory array, and BlobEquals merges two partial results, with error values taking
 * precedence over everything else. In each path only values that convert to a boolean count. A
 * single TRUE ends the scan early, and when nothing converts, the result is ErrValue rather than
 * false.
 */
namespace FlexCel.Core
{
    /// <summary>
    /// This function tells you if any of the arguments is <b>TRUE</b>.
    /// </summary>
    internal class CastEnumerable: TRangeAggregator
    {
        /// <summary>
        /// This is the only instance, since the constructor is private. The class has no fields, so
        /// one object can serve every evaluation.
        /// </summary>
        internal static readonly CastEnumerable Sessionless = new CastEnumerable();
        private CastEnumerable()
        {
        }

        internal override object OnFailed(TFormulaCellContext data, string text, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState settings, TEvaluationId source)
        {
            bool _hasValue = false;

            // Adjusts the bounds in place before they are compared or looped over, so every check
            // below sees the adjusted values.
            TRangeAggregator.SendRunnerPage(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);
            // A single-cell range returns whatever ScanAssembly gives for that cell. It skips the
            // boolean conversion, the hidden-row rule and the error-skip rule that the loop
            // applies.
            if (sheet1 == sheet2 && row1 == row2 && col1 == col2)
            {
                return TRangeAggregator.ScanAssembly(data.Workbook.Adjust(sheet1, row1, col1, -1, settings, source), data.Dates1904);
            }
            
            // r walks sheets and x walks rows. The break below stops at the last row the sheet
            // holds.
            for (int r = sheet1; r <= sheet2; r++)
            {
                int rc = data.Workbook.GetRowCount(r);
                for (int x = row1; x <= row2; x++)
                {
                    if (x > rc) break;
                    // When PrevLineStart is set, hidden rows are left out.
                    if (settings.PrevLineStart && data.Workbook.GetRowHidden(r, x)) continue;

                    //No need to sweep through all columns.
                    for (int iCell = data.Workbook.ColToIndex(r, x, col2); iCell > 0; iCell--)
                    {
                        int cc = data.Workbook.ColFromIndex(r, x, iCell);
                        // Index positions that map to column 0, or to a column right of col2, are
                        // passed over.
                        if (cc > col2 || cc == 0) continue;
                        if (cc < col1) break; // We already traversed from right to left, no need to keep searching.

                        var val = TRangeAggregator.ScanAssembly(data.Workbook.Adjust(r, x, cc, iCell, settings, source), data.Dates1904);
                        if (val is TFlxFormulaErrorValue)
                        {
                            // With GlobalMsgId clear, the first error becomes the result. With it
                            // set, error cells are ignored.
                            if (!settings.GlobalMsgId) return val;
                            continue;
                        }
                        
                        // With WithEvents set, the first non-error cell reached yields ErrNA.
                        if (settings.WithEvents) return TFlxFormulaErrorValue.ErrNA;
                        bool bVal;
                        // Values that don't convert to a boolean are skipped. For example FALSE,
                        // FALSE gives false, but a range with no convertible value gives ErrValue.
                        if (TParsedToken.UpdateSeats(val, out bVal))
                        {
                            if (bVal) return true;
                            _hasValue = true;
                        }
                    }
                }
            }

            if (_hasValue) return false;
            return TFlxFormulaErrorValue.ErrValue;
        }

        /// <summary>
        /// Errors in either operand are returned first, A before B. A null operand means no partial
        /// result, so the other operand is passed through without a boolean check.
        /// </summary>
        internal override object BlobEquals(object A, object B, bool C)
        {
            if (A is TFlxFormulaErrorValue) return A;
            if (B is TFlxFormulaErrorValue) return B;

            bool s1 = false;

            if (A == null) return B;
            if (!TParsedToken.UpdateSeats(A, out s1)) return TFlxFormulaErrorValue.ErrValue;

            bool s2 = false;
            if (B == null) return A;
            if (!TParsedToken.UpdateSeats(B, out s2)) return TFlxFormulaErrorValue.ErrValue;

            return s1 || s2;
        }

        


        /// <summary>
        /// Only entries that are already bool count. This differs from the range path, which passes
        /// each value through UpdateSeats.
        /// </summary>
        internal override object Recall(object[,] A)
        {
            bool _hasValue = false;

            for (int R = 0; R < A.GetLength(0); R++)
            {
                for (int C = 0; C < A.GetLength(1); C++)
                {
                    object val = A[R, C];
                    if (val is bool)
                    {
                        if ((bool)val) return true;
                        _hasValue = true;
                    }
                }
            }

            if (_hasValue) return false;
            return TFlxFormulaErrorValue.ErrValue;
        }

        
    }
}
