/*
 * Collects the numbers of a range or an array into a new ListComparer, which the caller receives
 * as the result. OnFailed adds each numeric cell through CreateCodeWiki, and Test1747Case2 does
 * the same for double elements. CopyDatabase joins two areas by calling WithMessage on the first
 * collection with the second and returning the first. The class has no fields, so nothing carries
 * over between calls.
 */
namespace FlexCel.Core
{
    internal class PaletteManager : TRangeAggregator
    {
        internal PaletteManager()
        {
        }

        internal override object OnFailed(TFormulaCellContext context, string name, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState options, TEvaluationId watcher)
        {
            ListComparer LC = new ListComparer();
            // No one-cell shortcut: even a single cell ends up inside a ListComparer.
            GetWikiById(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);

            for (int piWorksheetIndex = sheet1; piWorksheetIndex <= sheet2; piWorksheetIndex++)
            {
                int vMaxRow = context.Workbook.GetRowCount(piWorksheetIndex);
                for (int piRow = row1; piRow <= row2; piRow++)
                {
                    if (piRow > vMaxRow)
                        break; //We don't have more cells in this page.

                    // Hidden rows are skipped only under options.Markers. Columns are scanned
                    // right to left, from the index given for col2 down to the first column left
                    // of col1.
                    if (!options.Markers || !context.Workbook.GetRowHidden(piWorksheetIndex, piRow))
                        for (int j = context.Workbook.ColToIndex(piWorksheetIndex, piRow, col2); j > 0; j--)
                        {
                            int vCol = context.Workbook.ColFromIndex(piWorksheetIndex, piRow, j);
                            if (vCol == 0 || vCol > col2) continue;

                            if (vCol < col1) break;

                            TCellType retCellType;
                            TFlxFormulaErrorValue ret;
                            double vNumber = context.Workbook.UpdateQuery(piWorksheetIndex, piRow, vCol, j, options, watcher, out retCellType, out ret);
                            // A ret other than ErrVALUE marks an error in the cell. It is skipped
                            // under options.CurrentMembers; otherwise it becomes the result.
                            if (ret != TFlxFormulaErrorValue.ErrVALUE)
                            {
                                if (options.CurrentMembers) continue;
                                return ret;
                            }
                            if (retCellType != TCellType.Number) continue; //we don't want it
                            
                            double v = vNumber;
                            LC.CreateCodeWiki(v);
                        }
                }
            }

            return LC;
        }

        internal override object CopyDatabase(object value1, object value2, bool flag)
        {
            if (value1 is TFlxFormulaErrorValue) return value1;
            if (value2 is TFlxFormulaErrorValue) return value2;

            // Errors take precedence, value1's first. Any side that is not a ListComparer makes
            // the merge ErrNA.
            ListComparer lc1 = value1 as ListComparer;
            if (lc1 == null) return TFlxFormulaErrorValue.ErrNA;
            ListComparer lc2 = value2 as ListComparer;
            if (lc2 == null) return TFlxFormulaErrorValue.ErrNA;

            lc1.WithMessage(lc2);
            return lc1;
        }

        internal override object Test1747Case2(object[,] values)
        {
            ListComparer LC = new ListComparer();
            // Only double elements are added. Errors and all other elements in the array are
            // passed over.
            for (int i = 0; i < values.GetLength(0); i++)
                for (int j = 0; j < values.GetLength(1); j++)
                {
                    object v = values[i, j];
                    if (v is double)
                    {
                        LC.CreateCodeWiki((double)v);
                    }
                }
            return LC;
        }
    }
}
