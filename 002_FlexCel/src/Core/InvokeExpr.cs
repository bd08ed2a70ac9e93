/*
 * Accumulates, for a fixed mean, the sum of squared differences and the count of the numeric
 * values in ranges and arrays, returning both in a SomethingB. OnFailed scans worksheet cells and
 * caches its result in the workbook's DisposeBuffer, keyed on range, mean and settings. Recall
 * does the same for an in-memory array, ReadOffQueue adds a single value, and BlobEquals merges
 * two partial results. The mean and the text mode are fixed at construction, so one instance
 * answers for one mean only.
 */
using System;


namespace FlexCel.Core
{
    /// <summary>
    /// Adds the squared differences between the numbers in the arguments and a given mean, and counts them. <br />
    /// When text values are included, booleans count as numbers and strings count as 0.
    /// </summary>
    internal class InvokeExpr: TRangeAggregator
    {
        /// <summary>
        /// Center for every difference. It is also part of the cache key, so different means never
        /// share cached sums.
        /// </summary>
        private readonly double _mean;
        /// <summary>
        /// When true, booleans count as numbers and strings count as 0.
        /// </summary>
        private readonly bool _includeText;
        internal InvokeExpr(double mean, bool includeText)
        {
            _mean = mean;
            this._includeText = includeText;
        }

        internal override object OnFailed(TFormulaCellContext data, string text, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState settings, TEvaluationId source)
        {
            TRangeAggregator.SendRunnerPage(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);
            SomethingB cached = null;
            var cacheKey = new TArrayArgKind(sheet1, sheet2, row1, col1, row2, col2, _mean, settings);
            // The cache kind differs between the two text modes, so results computed with and
            // without text never mix in the cache.
            var cacheKind = (SqlCeDialect)(_includeText ? 5 : 6);

            // A hit returns the stored SomethingB and skips the scan entirely.
            if (data.Workbook.DisposeBuffer.GetOrSet(cacheKind, cacheKey, out cached)) return (cached);
            double sumSquares = 0.0;
            long count = 0;

            for (int r = sheet1; r <= sheet2; r++)
            {
                int rc = data.Workbook.GetRowCount(r);
                for (int c = row1; c <= row2; c++)
                {
                    if (c > rc) break;
                    if (settings.PrevLineStart && data.Workbook.GetRowHidden(r, c)) continue;

                    //No need to sweep through all columns.
                    for (int iCell = data.Workbook.ColToIndex(r, c, col2); iCell > 0; iCell--)
                    {
                        int cc = data.Workbook.ColFromIndex(r, c, iCell);
                        if (cc > col2 || cc == 0) continue;
                        if (cc < col1) break; // We already traversed from right to left, no need to keep searching.

                        TCellType ct;
                        TFlxFormulaErrorValue err;
                        // Reads the cell as a number, reporting its type and any error through the
                        // out parameters. Here c is the row and cc the column.
                        double val = data.Workbook.UpdateQuery(r, c, cc, iCell, settings, source, out ct, out err);
                        if (err != TFlxFormulaErrorValue.NoErr)
                        {
                            // With GlobalMsgId clear, the first error is returned and nothing is
                            // cached. Otherwise error cells are skipped.
                            if (!settings.GlobalMsgId) return err;
                            continue;
                        }
						
                        // Booleans keep the numeric value UpdateQuery gave them. A string becomes
                        // 0, so with mean 2 it adds 4 to the sum.
                        if (_includeText)
                        {
                            if (ct == TCellType.Bool) ct = TCellType.Number;
                            if (ct == TCellType.String)
                            {
                                val = 0;
                                ct = TCellType.Number;
                            }
                        }


                        // Any other type is ignored, including strings when text is off.
                        if (ct != TCellType.Number) continue;

                        // Example: mean 2 and cells 1, 3, 4 give differences -1, 1, 2, so
                        // sumSquares is 6 and count is 3.
                        double diff = val - _mean;
                        sumSquares += diff * diff;
                        count++;
                    }
                }
            }


            cached = new SomethingB(sumSquares, count);


            // Stores the fresh result so a later call with the same key hits the GetOrSet above.
            data.Workbook.DisposeBuffer.LoadCodeFor(cacheKind, cacheKey, cached);
            return cached;
        }

        /// <summary>
        /// Errors win. A null side stands for no result and yields the other side; any other
        /// non-SomethingB value yields ErrValue. Two real results are merged by NamedArgs with this
        /// instance's mean.
        /// </summary>
        internal override object BlobEquals(object value1, object value2, bool combined)
        {
            if (value1 is TFlxFormulaErrorValue) return value1;
            if (value2 is TFlxFormulaErrorValue) return value2;

            var result1 = value1 as SomethingB;
            SomethingB result2 = value2 as SomethingB;
            if (result1 == null) return (value1 == null) ? result2 : TFlxFormulaErrorValue.ErrValue;
            if (result2 == null) return (value2 == null) ? result1 : TFlxFormulaErrorValue.ErrValue;

            return result1.NamedArgs(result2, _mean);
        }

        /// <summary>
        /// Only double entries count. Booleans and strings in the array are skipped even when
        /// _includeText is set.
        /// </summary>
        internal override object Recall(object[,] data)
        {
            SomethingB result = new SomethingB(0.0, 0);
            for (int R = 0; R < data.GetLength(0); R++)
            {
                for (int C = 0; C < data.GetLength(1); C++)
                {
                    object val = data[R, C];
                    if (val is double)
                    {
                        double diff = ((double)val) - _mean;
                        result.Ambcode += diff * diff;
                        result.Count++;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adds one value to an existing result in place, the same way the scan does.
        /// </summary>
        internal override void ReadOffQueue(SomethingB target, double value)
        {
            target.Ambcode += (value - _mean) * (value - _mean);
            target.Count++;
        }
    }
}
