/*
 * Holds counts and bounds, and GetBaseMember turns them into a ratio rounded down to a chosen
 * number of decimals. It needs both flags set and at least two counted items. It divides
 * AttributeInfo by IterationCode minus one and may interpolate downward using where value sits
 * between BargeWaitTicks and UNSUCCESSFUL.
 */
using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Holds the counts and limits needed to calculate the percent rank of a value.
    /// </summary>
    internal class SlowStream
    {
        internal long IterationCode;
        internal double BargeWaitTicks;
        internal bool Denominator;
        internal long AttributeInfo;
        internal double UNSUCCESSFUL;
        internal bool UserBirthday;

        internal object GetBaseMember(double value, double significance)
        {
            if (!Denominator || !UserBirthday) return TFlxFormulaErrorValue.ErrNA;
            if (AttributeInfo == 0 && IterationCode == 1) return 1;
            if (IterationCode < 2) return TFlxFormulaErrorValue.ErrNA;

            // Example: AttributeInfo 3, IterationCode 5, BargeWaitTicks 6, UNSUCCESSFUL 10 and
            // value 8 give ar 0.75, ar2 0.5 and ar1 0.625. Significance 2 then gives 0.62.
            double ar = ((double)AttributeInfo) / ((double)(IterationCode - 1));
            double ar1 = ar;
            if (UserBirthday & (UNSUCCESSFUL > BargeWaitTicks))
            {
                double ar2 = ((double)(AttributeInfo - 1)) / ((double)(IterationCode - 1));

                ar1 = ar1 - ((UNSUCCESSFUL - value) / (UNSUCCESSFUL - BargeWaitTicks)) * (ar - ar2);
            }

            // gf is 10 to the floor of significance. It underflows to 0 or overflows to infinity
            // for extreme significance, which gives ErrDiv0.
            double gf = Math.Pow(10d, Math.Floor(significance));
            if (gf == 0 || Double.IsInfinity(gf)) return TFlxFormulaErrorValue.ErrDiv0;
            return Math.Floor(ar1 * gf) / gf;
        }
    }
}
