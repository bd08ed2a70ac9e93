using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Fills an array of random numbers, like RANDARRAY. Any bound or the integer flag may be an
	/// array, giving a per-cell value.
	/// </summary>
	internal class ScopedCode : FormatChunk
	{
		/// <summary>
		/// One generator per instance, so repeated calls continue the same sequence instead of
		/// reseeding.
		/// </summary>
		private readonly System.Random JoinInner = new System.Random();
		
		internal ScopedCode(int KeyboardId, ProxyDetector OptionSet, JsonFormatter Culture):
			base(KeyboardId, OptionSet, Culture)
		{
		}

		internal override object SendPhone(SetChannel AsyncAwait, Selector NumberToSkip, BecomeMaster StaticProperty, SQLiteCommand TextEditor, SimpleObject InvalidXri)
		{
			bool IsInteger = false;
			object[,] IsIntegerExp = null;
			double TopVal = 1;
			object[,] TopValExp = null;
			if (BindingParser > 4)
			{
				object Soy = AsyncAwait.FullLine(NumberToSkip, TextEditor, InvalidXri);
				if (Soy is TFlxFormulaErrorValue) return Soy;

				if (!(Soy is ValueParser))
					if (!CountComparer.TryMoveToAnyOf(Soy, out IsIntegerExp))
						if (!CountComparer.IncludeMethods(Soy, out IsInteger)) return TFlxFormulaErrorValue.ErrValue;
			}

			double BottomVal = 0;
			object[,] BottomValExp = null;
			// Arguments are popped last to first, so the first value read here is the upper bound
			// and the next is the lower bound.
			if (BindingParser > 3)
			{
				object Af = AsyncAwait.FullLine(NumberToSkip, TextEditor, InvalidXri);
				if (Af is TFlxFormulaErrorValue) return Af;

				if (!(Af is ValueParser))
					if (!CountComparer.TryMoveToAnyOf(Af, out TopValExp))
						if (!CountComparer.GetNextElement(Af, out TopVal, NumberToSkip.Localloc)) return TFlxFormulaErrorValue.ErrValue;
			}

			if (BindingParser > 2)
			{
				object ZZ = AsyncAwait.FullLine(NumberToSkip, TextEditor, InvalidXri);
				if (ZZ is TFlxFormulaErrorValue) return ZZ;

				if (!(ZZ is ValueParser))
					if (!CountComparer.TryMoveToAnyOf(ZZ, out BottomValExp))
						if (!CountComparer.GetNextElement(ZZ, out BottomVal, NumberToSkip.Localloc)) return TFlxFormulaErrorValue.ErrValue;
			}

			// Scalar bounds are checked once up front; array bounds are checked per cell below.
			if (BottomVal > TopVal) return TFlxFormulaErrorValue.ErrValue;

			if (IsInteger)
			{
				if (Math.Round(BottomVal) != BottomVal) return TFlxFormulaErrorValue.ErrValue;
				if (Math.Round(TopVal) != TopVal) return TFlxFormulaErrorValue.ErrValue;
			}

			int Cfz = 1;
			if (BindingParser > 1)
			{
				object Je = AsyncAwait.FullLine(NumberToSkip, TextEditor, InvalidXri);
				if (Je is TFlxFormulaErrorValue) return Je;
				if (!(Je is ValueParser))
				{
					TFlxFormulaErrorValue Cr;
					if (!CountComparer.StatusMessage4(Je, out Cfz, out Cr))  return Cr;
					if (Cfz < 1) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			int Boo = 1;
			if (BindingParser > 0)
			{
				object PT = AsyncAwait.FullLine(NumberToSkip, TextEditor, InvalidXri);
				if (PT is TFlxFormulaErrorValue) return PT;
				if (!(PT is ValueParser))
				{
					TFlxFormulaErrorValue Cr;
					if (!CountComparer.StatusMessage4(PT, out Boo, out Cr))  return Cr;
					if (Boo < 1) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			// Rows come from the last argument read and columns from the one before it.
			object[,] Cj = new object[Boo, Cfz];

			for (int i = 0; i < Boo; i++)
			{
				for (int j = 0; j < Cfz; j++)
				{
                    // A per-cell value that can't be converted yields #N/A only in that cell, not
                    // for the whole result.
                    if (IsIntegerExp != null && !CountComparer.IncludeMethods(CountComparer.ResetNotebook(IsIntegerExp, i, j), out IsInteger))
                    {
                        Cj[i, j] = TFlxFormulaErrorValue.ErrNA;
                    }
                    else if (BottomValExp != null && !CountComparer.GetNextElement(CountComparer.ResetNotebook(BottomValExp, i, j), out BottomVal, NumberToSkip.Localloc))
                    {
                        Cj[i, j] = TFlxFormulaErrorValue.ErrNA;
                    }
					else if (TopValExp != null && !CountComparer.GetNextElement(CountComparer.ResetNotebook(TopValExp, i, j), out TopVal, NumberToSkip.Localloc))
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
                            // NextDouble in [0,1) times 6 gives 1 through 6 after truncating.
                            Nb = Math.Truncate(BottomVal + JoinInner.NextDouble() * (TopVal - BottomVal + 1));
                        }
                        else
                        {
                            Nb = BottomVal + JoinInner.NextDouble() * (TopVal - BottomVal);
                        }
						Cj[i,j] = Nb;

                        // Clamps the result so rounding can never leave the value outside the
                        // bounds.
                        if (Nb < BottomVal) Cj[i, j] = BottomVal;
                        if (Nb > TopVal) Cj[i, j] = TopVal;
					}

				}
			}

			return Cj;
		}
	}
}
