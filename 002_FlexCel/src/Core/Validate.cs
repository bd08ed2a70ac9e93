/*
 * Multiplies every positive number in a cell range, array or stream of values, keeping the running
 * product and a count of the values multiplied. MediaBubbling6 scans sheet ranges, PostXml scans
 * an array, and MapArea folds in one value at a time. ResetOptions merges two partial results. Any
 * zero or negative number gives ErrNum instead of a result.
 */
using System;

namespace FlexCel.Core
{
    internal class Validate: ScheduledTask
    {
        private Validate(){}

        internal static readonly Validate VerFEBuild = new Validate();

        internal override object MediaBubbling6(PathIsRelative Data, int Sheet1, int Sheet2, int Row1, int Col1, 
            int Row2, int Col2, OrderValidator Options, SafeModeResult CalcState)
        {
            // Normalizes the sheet, row and column bounds in place before they are used as loop
            // limits.
            GetTcpStats(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

            double ret = 0;
            long counter = 0;
            for (int xti = Sheet1; xti <= Sheet2; xti++)
            {
                // Rows past the sheet's last used row hold nothing, so the row loop stops there.
                int sheetn = Data.Arrays.GetRowCount(xti);
                for (int r = Row1; r <= Row2; r++)
                {
                    if (r > sheetn) break;
                    if (Options.TcpPortJson && Data.Arrays.GetRowHidden(xti, r)) continue;

                    // Walks the row's stored cells from the last index at or before Col2 down to
                    // index 1. Cells right of Col2 or with column 0 are skipped, and the first
                    // cell left of Col1 ends the row.
                    for (int ix = Data.Arrays.ColToIndex(xti, r, Col2); ix > 0; ix--)
                    {
                        int c = Data.Arrays.ColFromIndex(xti, r, ix);
                        if (c > Col2) continue;
                        if (c == 0) continue;
                        if (c < Col1) break;
                        object o = TryGetProvider(Data.Arrays.LaunchFlood(xti, r, c, Options, CalcState), Data.Arrays.OptionsDates1904);
                        TFlxFormulaErrorValue? e = o as TFlxFormulaErrorValue?;
                        if (e != null)
                        {
                            // With TokenSecret set, error cells are ignored; otherwise the first
                            // error found is the result.
                            if (Options.TokenSecret) continue;
                            return e;
                        }

                        double? acc = o as double?;
                        if (acc.HasValue)
                        {
                            if (acc.Value <= 0) return TFlxFormulaErrorValue.ErrNum;

                            // The product starts at 0, so the first value replaces it rather than
                            // multiplying. For example, 2 then 3 gives 2, then 6, with counter 2.
                            if (counter > 0)
                                ret *= acc.Value;
                            else
                                ret = acc.Value;
                            // An overflowing product, such as 1e200 times 1e200, becomes infinity
                            // and is reported as ErrNum.
                            if (Double.IsNaN(ret) || Double.IsInfinity(ret))
                            {
                                return TFlxFormulaErrorValue.ErrNum;
                            }
                            counter++;
                        }
                    }
                }
            }
            return new SliceQualifier(ret, counter);
        }
        internal override object ResetOptions(object Value1, object Value2)
        {
            // An error in either value wins, checking Value1 first.
            if (Value1 is TFlxFormulaErrorValue) return Value1;
            if (Value2 is TFlxFormulaErrorValue) return Value2;

            SliceQualifier r1 = Value1 as SliceQualifier;
            SliceQualifier r2 = Value2 as SliceQualifier;

            // A null side yields the other side unchanged; any other non-result value gives
            // ErrValue.
            if (r1 == null)
            {
                if (Value1 == null) return r2;
                return TFlxFormulaErrorValue.ErrValue;
            }

            if (r2 == null)
            {
                if (Value2 == null) return r1;
                return TFlxFormulaErrorValue.ErrValue;
            }

            return r1.CacheLongTime(r2);
        }
        internal override object PostXml(object[,] Values)
        {
            SliceQualifier ret = new SliceQualifier(0, 0);
            for (int r = 0; r < Values.GetLength(0); r++)
                for (int c = 0; c < Values.GetLength(1); c++)
                {
                    if (Values[r, c] is TFlxFormulaErrorValue) return Values[r, c];
                    if (Values[r, c] is double)
                    {
                        if ((double)Values[r, c] <= 0) return TFlxFormulaErrorValue.ErrNum;
                        // ErrorList counts the values so far, so the first value is assigned
                        // rather than multiplied into 0.
                        if (ret.ErrorList == 0)
                            ret.TestRunner = (double)Values[r, c];
                        else
                            ret.TestRunner *= (double)Values[r, c];
                        ret.ErrorList++;
                    }
                }

            return ret;
        }
        internal override void MapArea(SliceQualifier Result, double Value)
        {
            // Uses the same first-value rule as the range scan, then counts the value.
            if (Result.ErrorList == 0)
                Result.TestRunner = Value;
            else
                Result.TestRunner *= Value;
            Result.ErrorList++;
        }

    }

}
