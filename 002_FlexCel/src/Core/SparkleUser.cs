/*
 * Returns the count of combinations of k items from n, with k above n giving #NUM!. OnInlineField
 * does the counting and is also called by other functions.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class SparkleUser : HeapNode
    {
        internal SparkleUser(TParsedTokenKind PropertyFunc, TFunctionAndCache SpanColor) : base(PropertyFunc, SpanColor) { }
        protected override object TestOneAddress(long ConnectionId, long DrawFrame)
        {
            if (ConnectionId < DrawFrame) return TFlxFormulaErrorValue.ErrNum;
            return OnInlineField(ConnectionId, DrawFrame);
        }

        internal static double OnInlineField(long HttpSession, long EndExpression)
        {
            // When k equals n or is zero, the result is 1 at once.
            if (HttpSession == EndExpression || EndExpression == 0) return 1;
            long c1; long c2;
            // The smaller of k and n-k sets the loop count, so C(10,8) runs as C(10,2).
            if (EndExpression < HttpSession - EndExpression)
            {
                c1 = HttpSession - EndExpression;
                c2 = EndExpression;
            }
            else
            {
                c1 = EndExpression;
                c2 = HttpSession - EndExpression;
            }

            // Tracing n=5 and k=2: c1 is 3 and c2 is 2. The result starts at 4, then becomes 4*5/2
            // = 10.
            double result = c1 + 1;
            for (long i = 2; i <= c2; i++)
            {
                result = result * (c1 + i) / i;

                // A NaN or infinite value ends the loop early and is returned as it is.
                if (Double.IsNaN(result) || Double.IsInfinity(result)) return result;
            }

            return result;
        }

    }
}
