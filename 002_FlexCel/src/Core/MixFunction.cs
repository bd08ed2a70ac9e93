/*
 * Computes an exclusive-or over a range or an array: the result is TRUE when an odd number of the
 * values that convert to a boolean are TRUE. OnFailed scans worksheet cells, Test1747Case2 scans
 * an in-memory array, and CopyDatabase combines two partial results so that several areas can be
 * folded into one answer.
 */
namespace FlexCel.Core
{
    internal class MixFunction : TRangeAggregator
    {
        /// <summary>
        /// Single shared instance. The constructor is private and the class has no fields, so one
        /// object serves every evaluation.
        /// </summary>
        internal static readonly MixFunction XmlMetadata2 = new MixFunction();

        private MixFunction()
        {
        }

        internal override object OnFailed(TFormulaCellContext context, string name, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState options, TEvaluationId watcher)
        {
            bool res = false, firstVal = false;
            GetWikiById(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);
            // After GetWikiById adjusts the corners by reference, a one-cell range is answered
            // from that cell alone through AddIssue, without the boolean conversion done below.
            if (sheet1 == sheet2 && row1 == row2 && col1 == col2)
                return AddIssue(context.Workbook.Adjust(sheet1, row1, col1, -1, options, watcher), context.Dates1904);

            for (int piWorksheetIndex = sheet1; piWorksheetIndex <= sheet2; piWorksheetIndex++)
            {
                int vMaxRow = context.Workbook.GetRowCount(piWorksheetIndex);
                for (int piRow = row1; piRow <= row2; piRow++)
                {
                    if (piRow > vMaxRow)
                        break; //We don't have more cells in this page.

                    // Hidden rows are skipped only when options.Markers is set. Columns run from
                    // the index ColToIndex gives for col2 down to 1, so a row is read right to
                    // left. Index 0 and columns past col2 are passed over, and the row ends at the
                    // first column left of col1.
                    if (!options.Markers || !context.Workbook.GetRowHidden(piWorksheetIndex, piRow))
                        for (int j = context.Workbook.ColToIndex(piWorksheetIndex, piRow, col2); j > 0; j--)
                        {
                            int vCol = context.Workbook.ColFromIndex(piWorksheetIndex, piRow, j);
                            if (vCol == 0 || vCol > col2) continue;

                            if (vCol < col1) break;

                            object v = AddIssue(context.Workbook.Adjust(piWorksheetIndex, piRow, vCol, j, options, watcher), context.Dates1904);
                            // When options.CurrentMembers is set, error cells are skipped.
                            // Otherwise the first error met ends the scan and becomes the result.
                            if (v is TFlxFormulaErrorValue)
                            {
                                if (options.CurrentMembers) continue;

                                return v;
                            }

                            // With options.StateDef set, the first non-error cell turns the whole
                            // result into ErrNA.
                            if (options.StateDef) return TFlxFormulaErrorValue.ErrNA;

                            bool iv;
                            //Values that can't be converted to a bool are skipped.
                            if (TParsedToken.UpdateSeats(v, out iv))
                            {
                                // Example: TRUE, FALSE, TRUE gives false^true=true, then
                                // true^false=true, then true^true=false, so an even count of TRUE
                                // yields FALSE. res only records that some value converted, which
                                // separates FALSE from having no values at all.
                                firstVal ^= iv;
                                res = true;
                            }
                        }
                }
            }

            if (res) return firstVal;

            return TFlxFormulaErrorValue.ErrValue;
        }

        internal override object CopyDatabase(object value1, object value2, bool flag)
        {
            // Errors win, and value1's error is checked first. A null side means there is no
            // partial result yet, so the other side passes through as is. Otherwise both sides
            // must convert to a boolean, or the merge gives ErrValue.
            if (value1 is TFlxFormulaErrorValue) return value1;
            if (value2 is TFlxFormulaErrorValue) return value2;

            bool isBool1 = false;
            if (value1 == null) return value2;
            if (!TParsedToken.UpdateSeats(value1, out isBool1)) return TFlxFormulaErrorValue.ErrValue;

            bool isBool2 = false;
            if (value2 == null) return value1;
            if (!TParsedToken.UpdateSeats(value2, out isBool2)) return TFlxFormulaErrorValue.ErrValue;
            return isBool1 ^ isBool2;
        }

        internal override object Test1747Case2(object[,] values)
        {
            // Only elements that already are bool count here. Numbers, text and errors in the
            // array are ignored, and an array with no bool at all gives ErrValue.
            bool res = false, firstVal = false;
            for (int i = 0; i < values.GetLength(0); i++)
                for (int j = 0; j < values.GetLength(1); j++)
                {
                    object v = values[i, j];
                    if (v is bool)
                    {
                        firstVal ^= (bool)v;
                        res = true;
                    }
                }

            if (res) return firstVal;
            return TFlxFormulaErrorValue.ErrValue;
        }
    }
}
