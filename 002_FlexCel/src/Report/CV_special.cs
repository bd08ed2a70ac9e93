/*
 * Classifies how two cell ranges relate: identical, disjoint, the first containing the second, the
 * second containing the first, or partially overlapping.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
    internal static class CV_special
    {
        internal static SendOverHttp DwordDiv(TXlsCellRange R1, TXlsCellRange R2)
        {
            // Equality is tested first because identical ranges would also pass both containment
            // tests. For example, R1 = rows 1-3, cols 1-3 and R2 = rows 2-4, cols 2-4 overlap
            // without containment and fall through to TheResult.
            if (R1.Left == R2.Left && R1.Top == R2.Top && R1.Right == R2.Right && R1.Bottom == R2.Bottom) return SendOverHttp.TaskOfT; 

            if (R1.Right < R2.Left || R1.Left > R2.Right || R1.Bottom < R2.Top || R1.Top > R2.Bottom) return SendOverHttp.RequestToken ; 

            if (R1.Left <= R2.Left && R1.Top <= R2.Top && R1.Right >= R2.Right && R1.Bottom >= R2.Bottom) return SendOverHttp.HashCode ; 

            if (R2.Left <= R1.Left && R2.Top <= R1.Top && R2.Right >= R1.Right && R2.Bottom >= R1.Bottom) return SendOverHttp.MoveChain ; 

            return SendOverHttp.TheResult ; 

        }
    }

}

#pragma warning restore 1591
