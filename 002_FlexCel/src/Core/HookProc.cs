/*
 * Pairwise statistics over two grids of formula values, and the shared loop that turns a run of
 * function arguments into one running total. AbortCopy evaluates each argument through a
 * caller-supplied aggregator and stops at the first error value. SetUser, SplitAndTrim and
 * CompleteTypes all walk the same pairing of cells. They give in turn the pair count and means,
 * the sums of squared deviations from those means, and the sum of cross products. Callers run them
 * in that order, feeding the means from the first into the other two.
 */
namespace FlexCel.Core
{
    /// <summary>
    /// This class might be changed or deleted in future versions. Do not use.
    /// </summary>
    internal abstract class HookProc : TFunctionToken
    {
        internal HookProc(int parameterCount, TParsedTokenKind last, TFunctionAndCache identity)
            : base(parameterCount, last, identity)
		{
		}

		/// <summary>
		/// Evaluates the next NumArgs tokens of the interpreter and folds them into one
		/// TValueAndCount. On an error it sets InsideGrip and puts the error in Custom, so callers
		/// must check InsideGrip before using Value or Count.
		/// </summary>
		internal static TValueAndCount AbortCopy(int NumArgs, TParsedTokenList interpreter, TFormulaCellContext errors, TRangeAggregator evaluatorMode, TEvalState resolver, TEvaluationId strategy, bool cutInsteadCopy)
		{
			// Starts from a zero sum and a zero count, so a call with no arguments returns Count 0
			// and callers can detect an empty input.
			TValueAndCount sumStat = new TValueAndCount(0d, 0L);

			for (int i = 0; i < NumArgs; i++)
			{
				object formulaValue = interpreter.EvaluateNextWith(errors, evaluatorMode, resolver, strategy);
				// The first error value in any argument ends the whole evaluation, and later
				// arguments are not evaluated.
				if (formulaValue is TFlxFormulaErrorValue error)
				{
					sumStat.InsideGrip = true;
					sumStat.Custom = error;
					return sumStat;
				}

				// A range result is collapsed by the aggregator itself, which may return a partial
				// TValueAndCount that is merged below rather than treated as one value.
				var range = formulaValue as object[, ];
				if (range != null)
				{
                    formulaValue = evaluatorMode.Test1747Case2(range);
				}

                // Merging sums and counts lets range contributions combine with scalar arguments
                // in a single total.
                if (formulaValue is TValueAndCount settingAmount)
				{
					sumStat.Value += settingAmount.Value;
					sumStat.Count += settingAmount.Count;
					continue;
				}

				// Scalars are normalised first, using the workbook's 1904 date setting, before the
				// bool and text cases are tried.
				formulaValue = TParsedToken.ReadFile(formulaValue, errors.Dates1904);
				if (formulaValue is bool boolValue)
				{
					formulaValue = boolValue ? 1d : 0d;
				}
				// A number or date typed as text counts too.
				else if (formulaValue is string text && TParsedToken.TryHandleChar(text, out double textValue, errors.Dates1904)) formulaValue = textValue;

				if (formulaValue is double doubleValue)
				{

                    // The aggregator decides how the number updates sumStat, so the same loop
                    // serves a plain sum or any other per-value accumulation.
                    evaluatorMode.IsBetween(sumStat, doubleValue);
				}
				else
				{
					// Anything that is still not a number after conversion, such as unparsable
					// text, turns the whole result into a #VALUE! error.
					sumStat.InsideGrip = true;
					sumStat.Custom = TFlxFormulaErrorValue.ErrValue;
					return sumStat; 
				}
			}
			return sumStat;
		}


		/// <summary>
		/// Returns the sum of (a - meanX)(b - meanY) over paired cells where both values are
		/// doubles. Cells that are not numbers are skipped without counting. Returns #N/A when the
		/// selected dimensions differ.
		/// </summary>
		internal static object CompleteTypes(object[,] array1, object[,] array2, double meanX, double meanY, int r1ini, int r2ini, int c1ini, int c2ini)
		{
			// The four indices pick which dimension of each array is compared. With 0,1,1,0 a 3x1
			// array1 is accepted against a 1x3 array2, because array2's column count matches
			// array1's row count.
			if (array1.GetLength(r1ini) != array2.GetLength(r2ini) || array1.GetLength(c1ini) != array2.GetLength(c2ini))
				return TFlxFormulaErrorValue.ErrNA;

			double ret = 0;
	
			// array2 is walked with its own row and column counters instead of array1's indices.
			// Cells therefore pair by their position in row-major order, which lets a column pair
			// with a row.
			int lb = array2.GetLength(1);
			int cb = lb - 1;
			int rb2 = array2.GetLength(0) - 1;
	
			// Both arrays are walked backwards from their last cell. For a 2x1 array1 and a 1x2
			// array2, array1[1,0] pairs with array2[0,1], then array1[0,0] pairs with array2[0,0].
			for (int r = array1.GetLength(r1ini) - 1; r >=0; r--)
			{
				for (int c = array1.GetLength(c1ini) - 1; c >=0; c--)
				{
					object aVal = array1[r,c];
					object bVal = array2[rb2,cb];
					if (aVal is double aDouble && bVal is double bDouble)
						ret += (aDouble - meanX) *(bDouble - meanY);

					// Stepping array2 left and wrapping to the end of the row above keeps it
					// aligned with array1's backward row-major walk.
					cb--;
					if (cb < 0)
					{
						cb = lb - 1;
						rb2--;
                    }
                }
            }
            return ret;
        }


		/// <summary>
		/// Counts the cell pairs where both values are doubles and stores each side's average in
		/// varx and vary. Returns null on success, #N/A when shapes differ, or #DIV/0! when no pair
		/// is numeric.
		/// </summary>
		internal static object SetUser(object[,] array1, object[,] array2, out double length, out double varx, out double vary, int r1ini, int r2ini, int c1ini, int c2ini)
		{
			length = 0;
			varx = 0;
			vary = 0;

			if (array1.GetLength(r1ini) != array2.GetLength(r2ini) || array1.GetLength(c1ini) != array2.GetLength(c2ini))
				return TFlxFormulaErrorValue.ErrNA;

			int lb = array2.GetLength(1);
			int cb = lb - 1;
			int rb2 = array2.GetLength(0) - 1;

			for (int r = array1.GetLength(r1ini) - 1; r >=0; r--)
			{
				for (int c = array1.GetLength(c1ini) - 1; c >=0; c--)
				{
					// A pair counts only when both cells are numbers, so a blank or text cell on
					// either side removes that position from both means.
					if (array1[r,c] is double aDouble && array2[rb2,cb] is double bDouble)
					{
						varx += aDouble;
						vary += bDouble;
                        length++;
                    }

                    cb--;
					if (cb < 0)
					{
						cb = lb - 1;
						rb2--;
					}
				}
			}
			// With zero numeric pairs the division below would be by zero, so #DIV/0! is returned
			// instead. The outputs then hold the raw zeros.
			if (length <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			varx = varx/length;
			vary = vary/length;
			return null;
		}
        
		/// <summary>
		/// Sums the squared deviations from the given means for each side over the same numeric
		/// pairs as SetUser. Returns null on success or #N/A when shapes differ.
		/// </summary>
		internal static object SplitAndTrim(object[,] array1, object[,] array2, double meanX, double meanY, out double sxx, out double syy, int r1ini, int r2ini, int c1ini, int c2ini)
		{
			sxx = 0;
			syy = 0;

			if (array1.GetLength(r1ini) != array2.GetLength(r2ini) || array1.GetLength(c1ini) != array2.GetLength(c2ini))
				return TFlxFormulaErrorValue.ErrNA;

			int lb = array2.GetLength(1);
			int cb = lb - 1;
			int rb2 = array2.GetLength(0) - 1;
	
			for (int r = array1.GetLength(r1ini) - 1; r >=0; r--)
			{
				for (int c = array1.GetLength(c1ini) - 1; c >=0; c--)
				{
					if (array1[r,c] is double aDouble && array2[rb2,cb] is double bDouble)
					{
						double dx = (aDouble - meanX);
						sxx += dx * dx;
						double dy = (bDouble - meanY);
						syy += dy * dy;
					}
					cb--;
					if (cb < 0)
					{
						cb = lb - 1;
						rb2--;
                    }
                }
            }
            return null;
        }

	}
}
