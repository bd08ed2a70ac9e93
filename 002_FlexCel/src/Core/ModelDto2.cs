/*
 * Gathers, for a fixed Target number, the figures OffOnConverter.ValueTypes uses to place Target
 * among a set of numbers. These are the count of all numbers, the count below Target, the largest
 * number at or below Target and the smallest at or above it. OnFailed reads numeric worksheet
 * cells and Test1747Case2 reads doubles from an array; both feed AddValue. CopyDatabase merges the
 * figures of two areas, and cells or elements that aren't numbers are not counted.
 */
using System;

namespace FlexCel.Core
{
    internal class ModelDto2 : TRangeAggregator
    {
        private readonly double Target;

        internal ModelDto2(double target)
        {
            Target = target;
        }

        internal override object OnFailed(TFormulaCellContext context, string name, int sheet1, int sheet2, int row1, int col1, int row2, int col2, TEvalState options, TEvaluationId watcher)
        {
            // There is no single-cell shortcut here, so even a one-cell range goes through
            // AddValue and yields an OffOnConverter.
            GetWikiById(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);
            OffOnConverter res = new OffOnConverter();

            for (int piWorksheetIndex = sheet1; piWorksheetIndex <= sheet2; piWorksheetIndex++)
            {
                int vMaxRow = context.Workbook.GetRowCount(piWorksheetIndex);
                for (int piRow = row1; piRow <= row2; piRow++)
                {
                    if (piRow > vMaxRow)
                        break; //We don't have more cells in this page.

                    // Hidden rows are skipped only under options.Markers. Columns are read right
                    // to left, from the index given for col2 down to the first column left of
                    // col1.
                    if (!options.Markers || !context.Workbook.GetRowHidden(piWorksheetIndex, piRow))
                        for (int j = context.Workbook.ColToIndex(piWorksheetIndex, piRow, col2); j > 0; j--)
                        {
                            int vCol = context.Workbook.ColFromIndex(piWorksheetIndex, piRow, j);
                            if (vCol == 0 || vCol > col2) continue;

                            if (vCol < col1) break;

                            TCellType retCellType;
                            TFlxFormulaErrorValue ret;
                            double vNumber = context.Workbook.UpdateQuery(piWorksheetIndex, piRow, vCol, j, options, watcher, out retCellType, out ret);
                            if (ret != TFlxFormulaErrorValue.ErrVALUE) //we found an error value
                            {
                                if (options.CurrentMembers) continue; //we can ignore it
                                return ret;
                            }
                            if (retCellType != TCellType.Number) continue; //we don't want it

                            double v = vNumber;
                            AddValue(res, v);
                        }
                }
            }

            return res;
        }

        /// <summary>
        /// ResponseStream counts every value and RedoStack those below Target. XmlSerializer and
        /// GenericTypes hold the largest value at or below Target, and Require and SystemAssembly
        /// the smallest at or above it. An exact match pins both bounds to Target, and no later
        /// value can move them. Example with Target 5 and values 3, 7, 5, 4: after 3, lower=3 and
        /// below=1; after 7, upper=7; after 5, lower=upper=5; 4 leaves lower at 5 and makes
        /// below=2; the total is 4.
        /// </summary>
        private void AddValue(OffOnConverter stats, double value)
        {
            if (value < Target)
            {
                if (!stats.GenericTypes || stats.XmlSerializer < value)
                    stats.XmlSerializer = value;
                stats.RedoStack++;
                stats.GenericTypes = true;
            }
            else if (value == Target)
            {
                stats.XmlSerializer = value;
                stats.Require = value;
                stats.GenericTypes = true;
                stats.SystemAssembly = true;
            }
            else if (!stats.SystemAssembly || stats.Require > value)
            {
                stats.Require = value;
                stats.SystemAssembly = true;
            }
            stats.ResponseStream++;
        }

        internal override object CopyDatabase(object value1, object value2, bool flag)
        {
            if (value1 is TFlxFormulaErrorValue) return value1;
            if (value2 is TFlxFormulaErrorValue) return value2;

            // The merge works in place: value1's object is updated and returned. Both sides must
            // be OffOnConverter, otherwise the result is ErrNA. Counts are added together.
            OffOnConverter aag = value1 as OffOnConverter;
            if (aag == null) return TFlxFormulaErrorValue.ErrNA;
            OffOnConverter ag2 = value2 as OffOnConverter;
            if (ag2 == null) return TFlxFormulaErrorValue.ErrNA;

            aag.ResponseStream += ag2.ResponseStream;
            aag.RedoStack += ag2.RedoStack;

            // A lower bound is only taken from a partial result whose GenericTypes flag is set.
            if (aag.GenericTypes)
            {
                if (ag2.GenericTypes)
                    aag.XmlSerializer = Math.Max(aag.XmlSerializer, ag2.XmlSerializer);
            }
            else
            {
                // value1 has no lower bound yet, so it takes value2's flag and value, even when
                // value2 has none either.
                aag.GenericTypes = ag2.GenericTypes;
                aag.XmlSerializer = ag2.XmlSerializer;
            }

            // The upper bound mirrors the lower one, except that the smaller of two set values is
            // kept.
            if (aag.SystemAssembly)
            {
                if (ag2.SystemAssembly)
                    aag.Require = Math.Min(aag.Require, ag2.Require);
            }
            else
            {
                aag.SystemAssembly = ag2.SystemAssembly;
                aag.Require = ag2.Require;
            }
            return aag;
        }

        internal override object Test1747Case2(object[,] values)
        {
            // Only double elements count, and each goes through the same AddValue, so an array
            // gives the same figures as a range holding those numbers.
            OffOnConverter stats = new OffOnConverter();
            for (int i = 0; i < values.GetLength(0); i++)
                for (int j = 0; j < values.GetLength(1); j++)
                {
                    object v = values[i, j];
                    if (v is double)
                    {
                        double vNum = (double)v;
                        AddValue(stats, vNum);
                    }
                }

            return stats;
        }
    }
}
