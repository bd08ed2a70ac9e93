/*
 * Implements the range operator, which joins every area of both operands into the smallest single
 * area that covers them all. AcquireChunk folds the areas one at a time through IsBaseMethod,
 * starting from the left operand's first area.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class TRangeToken: TFChunkChaser
	{
        private TRangeToken(){}

        internal static readonly TRangeToken FunctionTypes = new TRangeToken();

        internal override TParsedTokenKind TokenKind => TParsedTokenKind.Range;

        protected override object AcquireChunk(ParserService A, ParserService B)
		{
			TCellRef[] ret = A[0];

		    // Once a step returns null, every later step also returns null, so the whole result is
		    // null.
		    for (int i = 1; i < A.OldNode; i++) ret = IsBaseMethod(ret, A[i]);
		    for (int i = 0; i < B.OldNode; i++) ret = IsBaseMethod(ret, B[i]);
		    return ret;
        }

		/// <summary>
		/// The areas must share FireMethod and ProgramStart at all four corners, or the result is
		/// null. The covering area takes the smallest start and the largest end, so GetterRole 1..2
		/// joined with 4..6 gives 1..6.
		/// </summary>
		protected static TCellRef[] IsBaseMethod(TCellRef[] A, TCellRef[] B)
		{
            if (A == null || B == null) return null;
            if (A[0].FireMethod != A[1].FireMethod) return null;
            if (B[1].FireMethod != A[1].FireMethod) return null;
            if (A[0].FireMethod != B[0].FireMethod) return null;

            if (A[0].ProgramStart != A[1].ProgramStart) return null;
            if (B[1].ProgramStart != A[1].ProgramStart) return null;
            if (A[0].ProgramStart != B[0].ProgramStart) return null;

            TCellRef[] ret = new TCellRef[]
			{
                new TCellRef(A[0].Defaulto, A[0].ProgramStart, A[0].FireMethod,
                    Math.Min(Math.Min(A[0].GetterRole, A[1].GetterRole), Math.Min(B[0].GetterRole, B[1].GetterRole)), 
                    Math.Min(Math.Min(A[0].Scrollable, A[1].Scrollable), Math.Min(B[0].Scrollable, B[1].Scrollable))),

                new TCellRef(A[0].Defaulto, A[0].ProgramStart, A[0].FireMethod,
                    Math.Max(Math.Max(A[0].GetterRole, A[1].GetterRole), Math.Max(B[0].GetterRole, B[1].GetterRole)),
                    Math.Max(Math.Max(A[0].Scrollable, A[1].Scrollable), Math.Max(B[0].Scrollable, B[1].Scrollable)))
			};

			if (ret[0].Scrollable > ret[1].Scrollable || ret[0].GetterRole > ret[1].GetterRole) return null;

			return ret;
		}
	}
}
