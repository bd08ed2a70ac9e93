/*
 * Implements the intersect operator on references. Every area of the left operand is intersected
 * with every area of the right one, and the overlaps that exist are collected. A single overlap
 * comes back as one area, several come back as a new ParserService, and none gives ErrNull.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.Core
{
	internal class AmbrosiaOutput: TFChunkChaser
	{
        private AmbrosiaOutput(){}

		internal static readonly AmbrosiaOutput ILanguage = new AmbrosiaOutput();

        internal override TParsedTokenKind TokenKind => TParsedTokenKind.Intersect;

        /// <summary>
        /// Pairs are tried with the left area as the outer loop, so overlaps keep that order. A
        /// pair with no overlap is dropped.
        /// </summary>
        protected override object AcquireChunk(ParserService A, ParserService B)
		{
			List<TCellRef[]> l = new List<TCellRef[]>();
			for (int i = 0; i < A.OldNode; i++)
			{
				for (int j = 0; j < B.OldNode; j++)
				{
					var k = MinCapacity(A[i], B[j]);
					if (k != null) l.Add(k);
				}
			}

			if (l.Count == 0) return TFlxFormulaErrorValue.ErrNull;
			if (l.Count == 1) return l[0];
			return new ParserService(l);
		}

		/// <summary>
		/// All four corners must share FireMethod and ProgramStart, or the result is null. The
		/// overlap runs from the larger start to the smaller end. For example, GetterRole 1..5
		/// against 3..8 gives 3..5, while 1..2 against 4..6 gives start 4 above end 2, which
		/// returns null.
		/// </summary>
		protected static TCellRef[] MinCapacity(TCellRef[] A, TCellRef[] B)
		{
            if (A[0].FireMethod != A[1].FireMethod) return null;
            if (B[1].FireMethod != A[1].FireMethod) return null;
            if (A[0].FireMethod != B[0].FireMethod) return null;

			if (A[0].ProgramStart != A[1].ProgramStart) return null;
			if (B[1].ProgramStart != A[1].ProgramStart) return null;
			if (A[0].ProgramStart != B[0].ProgramStart) return null;

			TCellRef[] ret = new TCellRef[]
			{
                new TCellRef(A[0].Defaulto, A[0].ProgramStart, A[0].FireMethod, 
                    Math.Max(Math.Min(A[0].GetterRole, A[1].GetterRole), Math.Min(B[0].GetterRole, B[1].GetterRole)), 
                    Math.Max(Math.Min(A[0].Scrollable, A[1].Scrollable), Math.Min(B[0].Scrollable, B[1].Scrollable))),
                    
                new TCellRef(A[0].Defaulto, A[0].ProgramStart, A[0].FireMethod,
                    Math.Min(Math.Max(A[0].GetterRole, A[1].GetterRole), Math.Max(B[0].GetterRole, B[1].GetterRole)),
                    Math.Min(Math.Max(A[0].Scrollable, A[1].Scrollable), Math.Max(B[0].Scrollable, B[1].Scrollable)))
			};

			if (ret[0].Scrollable > ret[1].Scrollable || ret[0].GetterRole > ret[1].GetterRole) return null;

			return ret;
		}
	}
}
