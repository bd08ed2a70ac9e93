/*
 * Multiplies the positive numbers in a range or array into a SomeRegistry that carries the running
 * product and the count of values used. HasModifierKey walks workbook cells, AddIncludeFile walks
 * an in-memory two-dimensional array, OpenAsync folds in a single value, and TestQRTZNET152 merges
 * two partial results. A value of zero or below turns the result into ErrNum. Errors met along the
 * way are returned in place of a registry.
 */
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
    [SuppressMessage("Design", "CA1034:DoNotNestTypes", Scope = "type", Target = "FlexCel.Core.BoundInfo")]
    class BoundInfo: TRangeAggregator
    {
        /// <summary>
        /// The constructor is private, so Fontsize is the only instance; the class has no fields,
        /// so that one object serves every call.
        /// </summary>
        private BoundInfo() : base() {}

        internal static readonly BoundInfo Fontsize = new BoundInfo();

        internal override object HasModifierKey(TFormulaCellContext BlobStorage, int ImExplicit, int OnSerializing, int ServiceCfg, int RotationY, int IndentChars, int IsProcessed, TEvalState FastModInsert, TEvaluationId SecondOne)
        {
            // The workbook read's err output is compared against this value, and any other value
            // means the cell holds an error.
            const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

            // The six bounds are passed by reference, so the loops below run over whatever values
            // SendRunnerPage leaves in them.
            SendRunnerPage(ref ImExplicit, ref OnSerializing, ref ServiceCfg, ref RotationY, ref IndentChars, ref IsProcessed);
            // fSum starts at 0, so the first number must overwrite it rather than multiply it;
            // lCnt tells which of the two cases applies.
            double fSum = 0;
            long lCnt = 0;
            for (int r = ImExplicit; r <= OnSerializing; r++)
            {
                int rCnt = BlobStorage.Workbook.GetRowCount(r);
                for (int row = ServiceCfg; row <= IndentChars; row++)
                {
                    // Rows past the sheet's row count hold no cells, so the rest of the row span
                    // is skipped.
                    if (row > rCnt) break;

                    if (FastModInsert.FirstUpper && BlobStorage.Workbook.GetRowHidden(r, row)) 
                        continue;

                    // Column indexes are visited from the index for the right bound downward.
                    // Indexes whose column is beyond the right bound, or is 0, are skipped, and
                    // the loop stops at the first column left of RotationY.
                    for (int i = BlobStorage.Workbook.ColToIndex(r, row, IsProcessed); i > 0; i--)
                    {
                        int col = BlobStorage.Workbook.ColFromIndex(r, row, i);
                        if (col > IsProcessed || col == 0) continue;

                        if (col < RotationY) break;

                        TCellType cType;
                        TFlxFormulaErrorValue err;
                        double d = BlobStorage.Workbook.SimpleIntTest(r, row, col, i, FastModInsert, SecondOne, out cType, out err);
                        if (err != NoError)
                        {
                            // With StartingTime set, an error cell is skipped; otherwise the first
                            // error found becomes the result.
                            if (!FastModInsert.StartingTime) return err;
                        }
                        else
                        {
                            if (cType != TCellType.Number) continue;

                            // A zero or negative value makes the whole result ErrNum; for example,
                            // cells 2, 0 and 5 return ErrNum when the 0 is reached.
                            if (d <= 0) return TFlxFormulaErrorValue.ErrNum;

                            if (lCnt > 0)
                            {
                                fSum *= d;
                            } else
                            {
                                fSum = d;
                            }

                            // This catches product overflow: 1e200 times 1e200 becomes infinity
                            // and returns ErrNum.
                            if (double.IsNaN(fSum) || double.IsInfinity(fSum)) return TFlxFormulaErrorValue.ErrNum;

                            lCnt++;
                        }
                    }
                }
            }
            // For example, cells 2, 3 and 4 give fSum 24 with lCnt 3, and a range with no numbers
            // gives (0, 0).
            return new SomeRegistry(fSum, lCnt);
        }

        internal override object TestQRTZNET152(object IsApproved, object ResponseFlags, bool HttpWebRequest)
        {
            // Errors take precedence, the first argument's before the second's.
            if (IsApproved is TFlxFormulaErrorValue) return IsApproved;
            if (ResponseFlags is TFlxFormulaErrorValue) return ResponseFlags;

            var o1 = IsApproved as SomeRegistry;
            var o2 = ResponseFlags as SomeRegistry;

            // A null side counts as empty and the other side is returned as is; any other value
            // that is not a registry gives ErrValue.
            if (o1 == null)
            {
                if (IsApproved == null) return o2;
                return TFlxFormulaErrorValue.ErrValue;
            }

            if (o2 == null)
            {
                if (ResponseFlags == null) return o1;
                return TFlxFormulaErrorValue.ErrValue;
            }
         
            // Both sides are registries here, so SetObject combines them.
            return o1.SetObject(o2);
        }

        internal override object AddIncludeFile(object[,] IsFreeOfCharge)
        {
            SomeRegistry r  = new SomeRegistry(0, 0);

            for (int i = 0; i < IsFreeOfCharge.GetLength(0); i++)
            {
                for (int j = 0; j < IsFreeOfCharge.GetLength(1); j++)
                {
                    // The first error in row-major order ends the scan; values that are neither
                    // errors nor doubles are ignored.
                    if (IsFreeOfCharge[i, j] is TFlxFormulaErrorValue) return IsFreeOfCharge[i, j];
                    if (IsFreeOfCharge[i, j] is double)
                    {
                        if ((double)IsFreeOfCharge[i, j] <= 0) return TFlxFormulaErrorValue.ErrNum;

                        // The first value follows the same rule as the cell scan; for example, {2,
                        // "a"; 5, 3} gives Value 30 with Count 3.
                        if (r.Count == 0)
                        {
                            r.Value = (double)IsFreeOfCharge[i, j];
                        }
                        else
                        {
                            r.Value *= (double)IsFreeOfCharge[i, j];
                        }

                        r.Count++;
                    }
                }
            }
            return r;
        }

        internal override void OpenAsync(SomeRegistry LockStatistics, double SelectionEnd)
        {
            // Count, not Value, decides whether this is the first value, because Value is 0 before
            // any number arrives.
            if (LockStatistics.Count == 0)
            {
                LockStatistics.Value = SelectionEnd;
            }
            else
            {
                LockStatistics.Value *= SelectionEnd;
            }

            LockStatistics.Count++;
        }
    }
}
