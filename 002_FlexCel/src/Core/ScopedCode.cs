/*
 * Produces a rows-by-columns array of random numbers between a lower and an upper bound,
 * optionally whole numbers only. Arguments are read last to first: integer flag, upper bound,
 * lower bound, columns, rows. These default to false, 1, 0, 1 and 1. Each bound and the flag may
 * be an array read per cell, and a bad cell becomes an error value instead of failing the whole
 * result. All draws come from the one Random held by the token object.
 */
using System;

namespace FlexCel.Core
{
	internal class ScopedCode : TFunctionToken
	{
		/// <summary>
		/// Made once per instance with the parameterless constructor, so later evaluations keep
		/// drawing from the same sequence.
		/// </summary>
		private readonly System.Random JoinInner = new System.Random();
		
		internal ScopedCode(int KeyboardId, TParsedTokenKind OptionSet, TFunctionAndCache Culture):
			base(KeyboardId, OptionSet, Culture)
		{
		}

		internal override object Evaluate(TParsedTokenList AsyncAwait, TFormulaCellContext NumberToSkip, TRangeAggregator StaticProperty, TEvalState TextEditor, TEvaluationId InvalidXri)
		{
			bool IsInteger = false;
			object[,] IsIntegerExp = null;
			double TopVal = 1;
			object[,] TopValExp = null;
			if (FArgCount > 4)
			{
				object Soy = AsyncAwait.EvaluateNext(NumberToSkip, TextEditor, InvalidXri);
				if (Soy is TFlxFormulaErrorValue) return Soy;

				// A flag array is kept for per-cell use; anything else must convert to a boolean
				// or the result is #VALUE!.
				if (!(Soy is ValueParser))
					if (!TParsedToken.FillProperties(Soy, out IsIntegerExp))
						if (!TParsedToken.UpdateSeats(Soy, out IsInteger)) return TFlxFormulaErrorValue.ErrValue;
			}

			double BottomVal = 0;
			object[,] BottomValExp = null;
			if (FArgCount > 3)
			{
				object Af = AsyncAwait.EvaluateNext(NumberToSkip, TextEditor, InvalidXri);
				if (Af is TFlxFormulaErrorValue) return Af;

				if (!(Af is ValueParser))
					if (!TParsedToken.FillProperties(Af, out TopValExp))
						if (!TParsedToken.Whitespace(Af, out TopVal, NumberToSkip.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			if (FArgCount > 2)
			{
				object ZZ = AsyncAwait.EvaluateNext(NumberToSkip, TextEditor, InvalidXri);
				if (ZZ is TFlxFormulaErrorValue) return ZZ;

				if (!(ZZ is ValueParser))
					if (!TParsedToken.FillProperties(ZZ, out BottomValExp))
						if (!TParsedToken.Whitespace(ZZ, out BottomVal, NumberToSkip.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			// Scalar bounds are compared once here; when either bound is an array, the comparison
			// moves into the per-cell loop.
			if (BottomValExp == null && TopValExp == null && BottomVal > TopVal) return TFlxFormulaErrorValue.ErrValue;

			// Integer mode needs whole bounds, so 1.5 to 6 gives #VALUE!. A flag given as an array
			// is not applied at this point.
			if (IsInteger)
			{
				if (Math.Round(BottomVal) != BottomVal) return TFlxFormulaErrorValue.ErrValue;
				if (Math.Round(TopVal) != TopVal) return TFlxFormulaErrorValue.ErrValue;
			}

			int Cfz = 1;
			if (FArgCount > 1)
			{
				object Je = AsyncAwait.EvaluateNext(NumberToSkip, TextEditor, InvalidXri);
				if (Je is TFlxFormulaErrorValue) return Je;
				if (!(Je is ValueParser))
				{
					TFlxFormulaErrorValue Cr;
					if (!TParsedToken.SpecTestSub(Je, out Cfz, out Cr))  return Cr;
					if (Cfz < 1) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			int Boo = 1;
			if (FArgCount > 0)
			{
				object PT = AsyncAwait.EvaluateNext(NumberToSkip, TextEditor, InvalidXri);
				if (PT is TFlxFormulaErrorValue) return PT;
				if (!(PT is ValueParser))
				{
					TFlxFormulaErrorValue Cr;
					if (!TParsedToken.SpecTestSub(PT, out Boo, out Cr))  return Cr;
					if (Boo < 1) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			object[,] Cj = new object[Boo, Cfz];

			for (int i = 0; i < Boo; i++)
			{
				for (int j = 0; j < Cfz; j++)
				{
                    // Per-cell checks run in order: flag, lower bound, upper bound. The first that
                    // fails to convert gives #N/A, and a lower bound above the upper gives
                    // #VALUE!.
                    if (IsIntegerExp != null && !TParsedToken.UpdateSeats(TParsedToken.EnumDiff(IsIntegerExp, i, j), out IsInteger))
                    {
                        Cj[i, j] = TFlxFormulaErrorValue.ErrNA;
                    }
                    else if (BottomValExp != null && !TParsedToken.Whitespace(TParsedToken.EnumDiff(BottomValExp, i, j), out BottomVal, NumberToSkip.Dates1904))
                    {
                        Cj[i, j] = TFlxFormulaErrorValue.ErrNA;
                    }
					else if (TopValExp != null && !TParsedToken.Whitespace(TParsedToken.EnumDiff(TopValExp, i, j), out TopVal, NumberToSkip.Dates1904))
					{
						Cj[i,j] = TFlxFormulaErrorValue.ErrNA;
					}
                    else if (BottomVal > TopVal)
					{
						Cj[i,j] = TFlxFormulaErrorValue.ErrValue;
					}
					else
					{
                        if (IsInteger)
						{
                            if (Math.Round(BottomVal) != BottomVal || Math.Round(TopVal) != TopVal)
							{
								Cj[i,j] = TFlxFormulaErrorValue.ErrValue;
								continue;
							}
						}

						double Nb;
                        if (IsInteger)
                        {
                            // Adding 1 to the span makes the upper bound reachable: from 1 to 6,
                            // NextDouble in [0,1) times 6 gives 1 through 6 after rounding down.
                            Nb = Math.Floor(BottomVal + JoinInner.NextDouble() * (TopVal - BottomVal + 1));
                        }
                        else
                        {
                            // Example: bounds 2 and 5 with a draw of 0.25 give 2 + 0.25·3 = 2.75.
                            Nb = BottomVal + JoinInner.NextDouble() * (TopVal - BottomVal);
                        }
						Cj[i,j] = Nb;

                        // Clamping keeps every stored number within that cell's bounds.
                        if (Nb < BottomVal) Cj[i, j] = BottomVal;
                        if (Nb > TopVal) Cj[i, j] = TopVal;
					}

				}
			}

			return Cj;
		}
	}
}
