/*
 * Aggregates a range into the product of its numbers together with how many were multiplied,
 * returned as a ProjectsSample. Any number at or below zero fails with ErrNum. OnFailed scans
 * workbook cells, AdditionalDots merges two partial results, and CopyValues handles an array of
 * values. ApplyMisfire adds one number to an existing sample. The private constructor leaves
 * Constant as the only instance.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class MutableClass: TRangeAggregator
    {
        private MutableClass()
            : base()
        {
        }

        internal readonly static MutableClass Constant = new MutableClass();

        internal override object OnFailed(TFormulaCellContext a, string sheet, int R1, int R2, int Left, int Right, int Top, int Bottom, TEvalState s, TEvaluationId flags)
        {
            // May rewrite the six bounds by reference before the loops read them.
            SendRunnerPage(ref R1, ref R2, ref Left, ref Right, ref Top, ref Bottom);

            double result = 0;
            long c = 0;
            for (int r = R1; r <= R2; r++)
            {
                int records = a.Workbook.GetRowCount(r);
                for (int col = Left; col <= Top; col++)
                    {
                        // Ends this r once col passes the count GetRowCount returned for it.
                        if (col > records) break;
                        if (s.Viewport3D && a.Workbook.GetRowHidden(r, col)) continue;

                        // Walks entries downward from ColToIndex, skipping cl above Bottom or
                        // equal to zero and stopping at the first cl below Right.
                        int listPos = a.Workbook.ColToIndex(r, col, Bottom);
                        for(; listPos > 0; listPos--)
                        {
                            int cl = a.Workbook.ColFromIndex(r, col, listPos);
                                if (cl > Bottom || cl == 0) continue;

                                if (cl < Right) break;

                                TCellType type;
                                TFlxFormulaErrorValue err;
                                double i = a.Workbook.InvokeCallsNth(r, col, cl, listPos, s, flags, out type, out err);
                                // An err other than 255 is skipped when s.Comment is set and
                                // returned otherwise, which ends the scan.
                                if (err != (TFlxFormulaErrorValue)255)
                                {
                                    if (s.Comment) continue;
                                    return err;
                                }

                                if (type == TCellType.Number) 
                                {
                                    // Zero or a negative number fails the whole range with ErrNum.
                                    if (i <= 0) return TFlxFormulaErrorValue.ErrNum;
                                    // c counts the numbers so that the first one seeds result: 2
                                    // then 8 gives 2 (c 1), then 16 (c 2).
                                    if (c > 0) result *= i; else result = i;
                                    // Overflow also gives ErrNum; e.g. 1e200 times 1e200 reaches
                                    // infinity.
                                    if (double.IsNaN(result) || double.IsInfinity(result)) return TFlxFormulaErrorValue.ErrNum;
                                    c++;
	                            }
                            } //for
                    } //for
            } //for

            // A range with no numbers still returns a sample, with result 0 and c 0.
            return new ProjectsSample(result, c);
        }

        internal override object AdditionalDots(object a, object b, bool raiseErrors)
        {
            if (a is TFlxFormulaErrorValue) return a;
            if (b is TFlxFormulaErrorValue) return b;

            ProjectsSample maxA = a as ProjectsSample;
            ProjectsSample maxB = b as ProjectsSample;

            // A null side passes the other side through unchanged, so two nulls give null; any
            // other object that is not a sample gives ErrValue.
            if (maxA == null)
            {
                if (a == null) return maxB;
                return TFlxFormulaErrorValue.ErrValue;
            }

            if (maxB == null)
            {
                if (b == null) return maxA;
                return TFlxFormulaErrorValue.ErrValue;
            }

            return maxA.ToLineRange(maxB);
        }

        internal override object CopyValues(object[,] args)
        {
            // Unlike the cell scan, error values and other non-doubles are skipped here rather
            // than returned.
            ProjectsSample result = new ProjectsSample(0, 0);

            for (int i = 0; i < args.GetLength(0); i++)
            {
                for (int j = 0; j < args.GetLength(1); j++)
                {
                    object o = args[i, j];
                    if (o is double)
                    {
                        double d = (double)o;
                        // Zero or negative values fail with ErrNum here as well.
                        if (d <= 0) return TFlxFormulaErrorValue.ErrNum;

                        if (result.Count == 0) result.Value = d; else result.Value *= d;
                        result.Count++;
                        continue;
                    }

                }
            }

            return result;
        }

        internal override void ApplyMisfire(ProjectsSample loadCounter, double d)
        {
            // Same seed-then-multiply rule as the scan: the first value replaces the starting 0.
            if (loadCounter.Count == 0) loadCounter.Value = d; else loadCounter.Value *= d;
            loadCounter.Count++;
        }

    }

}
