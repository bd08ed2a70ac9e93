/*
 * Computes a logical XOR over worksheet ranges and arrays: the result is true when an odd number
 * of the boolean values are TRUE. OnFailed scans cells, Recall scans an in-memory array, and
 * BlobEquals merges two partial results, with error values taking precedence. No single value
 * decides the result early, so every counted cell is visited. When no value converts to a boolean,
 * the result is ErrValue.
 */
namespace FlexCel.Core
{
    /// <summary>
    /// This function tells you if an odd number of the arguments are <b>TRUE</b>.
    /// </summary>
    internal class NamingRule: TRangeAggregator
    {
        /// <summary>
        /// This is the only instance, since the constructor is private. The class has no fields, so
        /// it can be shared.
        /// </summary>
        internal static readonly NamingRule Resume = new NamingRule();
        private NamingRule()
        {
        }

        internal override object OnFailed(TFormulaCellContext data, string text, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState settings, TEvaluationId source)
        {
            bool _hasValue = false;
            bool op2 = false;

            TRangeAggregator.SendRunnerPage(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);
            // A single-cell range returns the converted cell value directly. It skips the parity
            // logic, the hidden-row rule and the error rules of the loop.
            if (sheet1 == sheet2 && row1 == row2 && col1 == col2)
            {
                return TRangeAggregator.ScanAssembly(data.Workbook.Adjust(sheet1, row1, col1, -1, settings, source), data.Dates1904);
            }
            
            for (int r = sheet1; r <= sheet2; r++)
            {
                int rc = data.Workbook.GetRowCount(r);			
                // r walks sheets and x walks rows. The break stops at the last row the sheet
                // holds.
                for (int x = row1; x <= row2; x++)
                {
                    if (x > rc) break;
                    // When PrevLineStart is set, hidden rows are left out.
                    if (settings.PrevLineStart && data.Workbook.GetRowHidden(r, x)) continue;

                    //No need to sweep through all columns.
                    for (int iCell = data.Workbook.ColToIndex(r, x, col2); iCell > 0; iCell--)
                    {
                        int cc = data.Workbook.ColFromIndex(r, x, iCell);
                        if (cc > col2 || cc == 0) continue;
                        if (cc < col1) break; // We already traversed from right to left, no need to keep searching.

                        var val = TRangeAggregator.ScanAssembly(data.Workbook.Adjust(r, x, cc, iCell, settings, source), data.Dates1904);
                        if (val is TFlxFormulaErrorValue)
                        {
                            // With GlobalMsgId clear, the first error is the result. With it set,
                            // error cells are skipped.
                            if (!settings.GlobalMsgId) return val;
                            continue;
                        }
                        
                        // With WithEvents set, the first non-error cell reached yields ErrNA.
                        if (settings.WithEvents) return TFlxFormulaErrorValue.ErrNA;
                        bool bVal;
                        if (TParsedToken.UpdateSeats(val, out bVal))
                        {
                            // Flips the parity on each TRUE. For example TRUE, FALSE, TRUE flips
                            // twice and ends false, while three TRUE values end true.
                            op2 = op2 ^ bVal;
                            // Set for FALSE too, so a range of only FALSE values gives false
                            // rather than ErrValue.
                            _hasValue = true;
                        }
                    }
                }
            }

            if (_hasValue) return op2;
            return TFlxFormulaErrorValue.ErrValue;
        }

        /// <summary>
        /// Errors win, value1 first. A null side yields the other side unchanged; otherwise both
        /// must convert to booleans, or the result is ErrValue.
        /// </summary>
        internal override object BlobEquals(object value1, object value2, bool combined)
        {
            if (value1 is TFlxFormulaErrorValue) return value1;
            if (value2 is TFlxFormulaErrorValue) return value2;

            bool s1 = false;

            if (value1 == null) return value2;
            if (!TParsedToken.UpdateSeats(value1, out s1)) return TFlxFormulaErrorValue.ErrValue;

            bool s2 = false;
            if (value2 == null) return value1;
            if (!TParsedToken.UpdateSeats(value2, out s2)) return TFlxFormulaErrorValue.ErrValue;

            return s1 ^ s2;
        }

        


        /// <summary>
        /// Only bool entries take part. Other types are skipped, and an array without any bool
        /// gives ErrValue.
        /// </summary>
        internal override object Recall(object[,] data)
        {
            bool _hasValue = false;
            bool op2 = false;

            for (int R = 0; R < data.GetLength(0); R++)
            {
                for (int C = 0; C < data.GetLength(1); C++)
                    {
                    object val = data[R, C];
                    if (val is bool)
                    {
                        op2 = op2 ^ (bool)val;
                        _hasValue = true;
                    }
                }
            }

            if (_hasValue) return op2;
            return TFlxFormulaErrorValue.ErrValue;
        }


        
    }

}
