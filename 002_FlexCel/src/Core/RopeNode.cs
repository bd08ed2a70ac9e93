/*
 * Counts how many numbers fall into each bin of a set of bins given as upper limits, and returns
 * the counts as one column with an extra row for values above the highest limit. GetLog sorts the
 * limits while keeping each one's original position. AddToBin then finds a value's bin by binary
 * search, and ToColumn lays the counts out in the original bin order. OnFailed counts numeric
 * worksheet cells and Test1747Case2 counts an array; CopyDatabase does not merge results.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Pairs a bin limit (NoBaseMembers) with its position among the numeric limits (Level4).
    /// Ordering looks at the value only, so sorting rearranges the limits while Level4 still tells
    /// which count slot each one owns.
    /// </summary>
    internal struct FixedBufferPtr : IComparable, IComparable<FixedBufferPtr>
    {
        public int Level4;
        public double NoBaseMembers;

        public FixedBufferPtr(int index, double value)
        {
            Level4 = index;
            NoBaseMembers = value;
        }

        public int CompareTo(object other)
        {
            // Anything that is not a FixedBufferPtr sorts before this one.
            if (!(other is FixedBufferPtr)) return -1;
            return CompareTo((FixedBufferPtr)other);
        }

        public int CompareTo(FixedBufferPtr other)
        {
            return NoBaseMembers.CompareTo(other.NoBaseMembers);
        }
    }

    internal class RopeNode : TRangeAggregator
    {
        private readonly List<FixedBufferPtr> Bins;

        /// <summary>
        /// Set once a range or an array has been counted into the bins; an array handed back while this
        /// is unset was computed by its argument (an operator, IF) and not counted.
        /// </summary>
        internal bool Counted;

        private RopeNode(List<FixedBufferPtr> bins)
        {
            Bins = bins;
        }

        /// <summary>
        /// Returns null when any limit is an error, so callers must check for null before using the
        /// result.
        /// </summary>
        public static RopeNode GetLog(object[,] binValues)
        {
            List<FixedBufferPtr> data = GetSortedBins(binValues);
            if (data == null) return null;
            return new RopeNode(data);
        }

        private static List<FixedBufferPtr> GetSortedBins(object[,] args)
        {
            int r = args.GetLength(0);
            int c = args.GetLength(1);
            List<FixedBufferPtr> data = new List<FixedBufferPtr>(r * c);
            for (int i = 0; i < r; i++)
                for (int j = 0; j < c; j++)
                {
                    if (args[i, j] is TFlxFormulaErrorValue) return null;
                    // Level4 takes data.Count, so non-numeric entries leave no gap: limits {1,
                    // "x", 3} get positions 0 and 1.
                    if (args[i, j] is double) data.Add(new FixedBufferPtr(data.Count, (double)args[i, j]));
                }

            // With no numeric limit at all, a single limit of 0 is used. The result then has two
            // rows: values at or below 0, and values above it.
            if (data.Count == 0) data.Add(new FixedBufferPtr(0, 0));
            data.Sort();
            return data;
        }

        internal override object OnFailed(TFormulaCellContext context, string name, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState options, TEvaluationId watcher)
        {
            double[] counts = new double[Bins.Count + 1]; //Last item = count above the highest bin
            // Set before the scan, so it stays set even when an error cell ends the count early.
            Counted = true;
            GetWikiById(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);

            for (int piWorksheetIndex = sheet1; piWorksheetIndex <= sheet2; piWorksheetIndex++)
            {
                int vMaxRow = context.Workbook.GetRowCount(piWorksheetIndex);
                for (int piRow = row1; piRow <= row2; piRow++)
                {
                    if (piRow > vMaxRow)
                        break; //We don't have more cells in this page.

                    if (!options.Markers || !context.Workbook.GetRowHidden(piWorksheetIndex, piRow))
                        for (int j = context.Workbook.ColToIndex(piWorksheetIndex, piRow, col2); j > 0; j--)
                        {
                            int vCol = context.Workbook.ColFromIndex(piWorksheetIndex, piRow, j);
                            if (vCol == 0 || vCol > col2) continue;

                            if (vCol < col1) break;

                            TCellType retCellType;
                            TFlxFormulaErrorValue ret;
                            double vNumber = context.Workbook.UpdateQuery(piWorksheetIndex, piRow, vCol, j, options, watcher, out retCellType, out ret);
                            if (ret != TFlxFormulaErrorValue.ErrVALUE)
                            {
                                if (options.CurrentMembers) continue;
                                return ret;
                            }
                            if (retCellType != TCellType.Number) continue; //we don't want it

                            double v = vNumber;
                            AddToBin(counts, v);
                        }
                }
            }
            return ToColumn(counts);
        }

        private void AddToBin(double[] counts, double value)
        {
            // A found index is used directly; otherwise the complement is the first limit greater
            // than the value. Example: limits {3, 1, 2} sort to 1, 2, 3 with positions 1, 2, 0. A
            // value of 2.5 lands on index 2, whose position is 0, so it counts for limit 3. A
            // value of 2 hits index 1 and counts for limit 2. A value of 5 gives index 3, which
            // equals Bins.Count and goes to the overflow slot.
            int searchIndex = Bins.BinarySearch(new FixedBufferPtr(0, value));
            if (searchIndex < 0)
                searchIndex = ~searchIndex;

            if (searchIndex == Bins.Count)
                counts[searchIndex]++;
            else
                counts[Bins[searchIndex].Level4]++;
        }

        private static object[,] ToColumn(double[] counts)
        {
            // Counts go out as doubles in a single column, in the order the limits were given,
            // with the overflow count last.
            object[,] res = new object[counts.Length, 1];
            for (int i = 0; i < counts.Length; i++)
                res[i, 0] = counts[i];
            return res;
        }

        internal override object CopyDatabase(object value1, object value2, bool flag)
        {
            // Bin counts of separate areas are not combined; every call answers ErrNA.
            return TFlxFormulaErrorValue.ErrNA;
        }

        internal override object Test1747Case2(object[,] values)
        {
            double[] counts = new double[Bins.Count + 1]; //Last item = count above the highest bin
            Counted = true;

            for (int i = 0; i < values.GetLength(0); i++)
                for (int j = 0; j < values.GetLength(1); j++)
                {
                    object v = values[i, j];
                    // The first error element in the array ends the count and becomes the result.
                    if (v is TFlxFormulaErrorValue) return v;
                    if (v is double)
                    {
                        AddToBin(counts, (double)v);
                    }
                }
            return ToColumn(counts);
        }
    }
}
