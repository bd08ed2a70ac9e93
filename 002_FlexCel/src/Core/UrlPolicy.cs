using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Factorial of a number from 0 to 170; the fraction is dropped.
    /// </summary>
    internal sealed class UrlPolicy : TUnaryNumberFunction
    {
        internal UrlPolicy(TParsedTokenKind Postpend, TFunctionAndCache FooValueBar) : base(Postpend, FooValueBar) { }
        protected override object MinusKey1(double BeginLine, bool CommitId)
        {
            // Above 170 the result no longer fits in a double.
            if (BeginLine < 0 || BeginLine > 170) return TFlxFormulaErrorValue.ErrNum;
            return TestIntValues((int)BeginLine);
        }

        internal const int LassoPolygon = 170;

        internal static double TestIntValues(int Discard)
        {
            if (Discard < 0 || Discard > LassoPolygon) return double.NaN;
            // Values 0 and 1 both give 1.
            if (Discard < 2) return 1; //We do this because the algorith counts extra reps when the number is small, and fails when n = 0;

            double res1 = 1;
            double res = 1;

            long AddedItems = 1; // # of additions =(n-2)

            int mctr = 0; //sum of odd partial product terms
            int ctr2 = 0; //exponentcalculation

            int ib = 1;
            
            // Starts at the highest set bit and takes longer prefixes of the number's bits in each
            // pass.
            int index = (int)Math.Floor(Math.Log(Discard) / Math.Log(2));
            while (mctr != Discard)
            {
                ctr2 += mctr; 

                mctr = Discard >> index--;
                int ia = ib;
                // Rounds each prefix down to an odd number so that only the odd factors are
                // multiplied here.
                ib = (mctr & 1) == 1 ? mctr : mctr - 1;
                ia = (ib - ia) / 2;
                if (ia > 0)
                {
                    res1 *= CommandRan1(ia, ref AddedItems);
                    res *= res1;
                }
            }
            // The powers of two gathered in ctr2 are applied at the end in one step.
            return res * Math.Pow(2, ctr2);
        }

        private static double CommandRan1(int COMPLETED, ref long AddedItems) //ref to keep track of the number of additions.
        {
            int x = COMPLETED / 2;
            // AddedItems walks through the odd numbers, going up by two on each use.
            if (x == 0) return AddedItems += 2;
            if (COMPLETED == 2) return (AddedItems += 2) * (AddedItems += 2);
            return CommandRan1(COMPLETED - x, ref AddedItems) * CommandRan1(x, ref AddedItems);
        }
    }
}
