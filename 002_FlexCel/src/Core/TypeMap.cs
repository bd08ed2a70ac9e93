/*
 * Finds the value at a given rank among the numbers in ranges and arrays, counting from the
 * largest or the smallest. OnFailed and Recall feed numbers through AddValue and InsertValue into
 * a buffer of exactly Position slots, kept in order with the best value first, and answer with the
 * last slot. BlobEquals does no ranking: it flattens two operands into one single-column array. A
 * Position below 1, or fewer numbers than Position, gives ErrNum.
 */
namespace FlexCel.Core
{
    /// <summary>
    /// Returns the value at a given position when the numbers in the arguments are sorted,
    /// counting from the largest or from the smallest value.
    /// </summary>
    internal class TypeMap: TRangeAggregator
    {
        /// <summary>
        /// The 1-based rank to return. It is also the buffer size.
        /// </summary>
        private readonly int Position;
        /// <summary>
        /// True keeps the largest values; false keeps the smallest.
        /// </summary>
        private readonly bool Largest;

        /// <summary>
        /// Starts false and is set to true whenever OnFailed, BlobEquals or Recall runs.
        /// </summary>
        internal bool ClientFactory;

        internal TypeMap(int aPosition, bool aLargest)
        {
            Position = aPosition;
            Largest = aLargest;
            ClientFactory = false;
        }

        internal override object OnFailed(TFormulaCellContext data, string text, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState settings, TEvaluationId source)
        {
            ClientFactory = true;

            // Checked before allocation, since a negative size would make the array allocation
            // fail.
            if (Position <= 0) return TFlxFormulaErrorValue.ErrNum;
            double[] nextYs = new double[Position];
            int nextYCnt = 0;

            // There is no single-cell shortcut here; every cell goes through the same loop.
            TRangeAggregator.SendRunnerPage(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);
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
                        int nextCc = data.Workbook.ColFromIndex(r, c, iCell);
                        if (nextCc > col2 || nextCc == 0) continue;
                        if (nextCc < col1) break; // We already traversed from right to left, no need to keep searching.

                        TCellType ct;
                        TFlxFormulaErrorValue err;
                        // Reads each cell as a number. Here c is the row and nextCc the column.
                        double val = data.Workbook.UpdateQuery(r, c, nextCc, iCell, settings, source, out ct, out err);
                        if (err != TFlxFormulaErrorValue.NoErr)
                        {
                            if (!settings.GlobalMsgId) return err;
                            continue;
                        }
                        // Only cells typed as number count; booleans and text are ignored.
                        if (ct != TCellType.Number) continue;

                        AddValue(nextYs, ref nextYCnt, val);

                    }
                }
            }

            // Fewer numbers than Position leave the buffer short. For example, Position 3 with
            // only two numbers gives ErrNum.
            if (nextYCnt != nextYs.Length) return TFlxFormulaErrorValue.ErrNum;
            // The last slot holds the Position-th value in the chosen order.
            return nextYs[nextYs.Length-1];
        }


        /// <summary>
        /// Keeps values sorted with the best first and never grows past values.Length. A full
        /// buffer hands the value to InsertValue, which drops the worst stored value if the new one
        /// ranks better.
        /// </summary>
        private void AddValue(double[] values, ref int count, double value)
        {
            if (count >= values.Length)
            {
                InsertValue(values, count, value);
                return;
            }

            // A value at least as good as the current last one is inserted in order. A worse one
            // goes straight to the end, which keeps the order.
            if (count != 0)
            {
                if (!MemberIsHidden(value, values[count - 1]))
                {
                    InsertValue(values, count, value);
                    count++;
                    return;
                }
            }

            values[count] = value;
            count++;
        }

        /// <summary>
        /// Walks down from count-1, shifting each stored value that ranks worse than newValue one
        /// slot right, then writes newValue into the gap. Writes past the end are skipped, so with
        /// a full buffer the worst value falls off. Example with Largest, Position 2, buffer 9, 5
        /// and new value 7: 5 is dropped, 9 stops the walk, and 7 lands in slot 1, giving 9, 7.
        /// </summary>
        private void InsertValue(double[] values, int count, double newValue)
        {
            int i = count-1;
            for (; i >= 0; i--)
            {
                var storedValue = values[i];
                // Equal values stop the walk, so a new value goes after stored values it ties
                // with.
                if (!MemberIsHidden(storedValue, newValue)) break;
                if (i + 1 < values.Length) values[i + 1] = storedValue;
            }

            if (i + 1 < values.Length) values[i + 1] = newValue;
        }

        /// <summary>
        /// True when value1 ranks worse than value2: smaller when keeping the largest, larger when
        /// keeping the smallest.
        /// </summary>
        internal bool MemberIsHidden(double value1, double value2)
        {
            return Largest ? value1 < value2 : value1 > value2;
        }

        /// <summary>
        /// Builds a count by 1 array: value1's entries come first, then value2's. Array operands
        /// contribute every element and anything else contributes itself, nulls and errors
        /// included. Example: a 2 by 2 array and one scalar give a 5 by 1 array.
        /// </summary>
        internal override object BlobEquals(object value1, object value2, bool combined)
        {
            ClientFactory = true;
            int count = 0;
            CountValues(value1, ref count);
            CountValues(value2, ref count);

            object[,] result = new object[count, 1];
            int position = 0;

            CopyValues(value1, result, ref position);
            CopyValues(value2, result, ref position);
            return result;
        }

        /// <summary>
        /// Copies array elements row by row into column 0. The target must already have room, which
        /// the sizing from CountValues ensures.
        /// </summary>
        private void CopyValues(object value, object[,] target, ref int position)
        {
            var v = value as object[,];
            if (v != null)
            {
                for (int i = 0; i < v.GetLength(0); i++)
                {
                    for (int j = 0; j < v.GetLength(1); j++)
                    {
                        target[position, 0] = v[i, j];
                        position++;
                    }
                }
                return;
            }

            target[position, 0] = value;
            position++;
        }

        /// <summary>
        /// An array counts as its element total; anything else, null included, counts as one.
        /// </summary>
        private static void CountValues(object value, ref int count)
        {
            var arr = value as object[,];
            if (arr != null)
            {
                count += arr.GetLength(0) * arr.GetLength(1);
                return;
            }

            count++;
        }

        /// <summary>
        /// Applies the same ranking as OnFailed to an in-memory array. Only double entries are
        /// ranked, so nulls, errors and text are skipped.
        /// </summary>
        internal override object Recall(object[,] data)
        {
            ClientFactory = true;

            if (Position <= 0) return TFlxFormulaErrorValue.ErrNum;
            double[] nextYs = new double[Position];
            int nextYCnt = 0;

            for (int R = 0; R < data.GetLength(0); R++)
            {
                for (int C = 0; C < data.GetLength(1); C++)
                {
                    object val = data[R, C];
                    if (val is double)
                    {
                        double dVal = (double)val;
                        AddValue(nextYs, ref nextYCnt, dVal);
                    }
                }
            }

            if (nextYCnt != nextYs.Length) return TFlxFormulaErrorValue.ErrNum;
            return nextYs[nextYs.Length-1];
        }

    }

}
