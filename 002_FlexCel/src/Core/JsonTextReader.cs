/*
 * Static helpers for formula functions. RoundTrip evaluates a given number of arguments into one
 * CodedIndex through a TRangeAggregator. RestartProcess walks two arrays in step to count the
 * pairs of numbers and find their means. IsSameDate and ReadNumber take those means and sum the
 * squared deviations and the products of paired deviations.
 */
namespace FlexCel.Core
{
	internal abstract class JsonTextReader : TFunctionToken
	{
		#region Constructors
		internal JsonTextReader(int lastIdx, TParsedTokenKind typeIndices, TFunctionAndCache s)
			: base(lastIdx, typeIndices, s)
		{
		}
		#endregion

		/// <summary>
		/// An error stops the loop and comes back inside res, flagged by InsideGrip with the error
		/// in Custom, not as a separate return value.
		/// </summary>
		internal static CodedIndex RoundTrip(int repeat, TParsedTokenList data, TFormulaCellContext currentarg, TRangeAggregator agg, TEvalState col, TEvaluationId delegateArgs, bool Reduce)
		{
			CodedIndex res = new CodedIndex(0, 0);
			for (int i = 0; i < repeat; i++)
			{
				object old = data.EvaluateNextWith(currentarg, agg, col, delegateArgs);
				if (old is TFlxFormulaErrorValue)
				{
					res.InsideGrip = true;
					res.Custom = (TFlxFormulaErrorValue)old;
					return res;
				}

				object[,] o = old as object[,];
				if (o != null)
				{
					// Array results are reduced by the aggregator first, so they reach the
					// CodedIndex or scalar branches below.
					old = agg.Test1747Case2(o);
				}

				CodedIndex c = old as CodedIndex;
				if (c != null)
				{
					// A partial result that is already aggregated is merged by adding its Value
					// and Count.
					res.Value += c.Value;
					res.Count += c.Count;
					continue;
				}
				
				old = TParsedToken.ReadFile(old, currentarg.Dates1904);
				if (old is bool)
				{
					// Booleans count as 1 and 0; anything that is still not a number after
					// ReadFile gives ErrValue.
					if ((bool)old) old = 1d; else old = 0d;
				}
				if (old is double)
				{
					agg.ClearMessages(res, (double)old);
				}
				else
				{
					res.InsideGrip = true;
					res.Custom = TFlxFormulaErrorValue.ErrValue;
					return res;
				}
			}
			return res;
		}

		internal static object ReadNumber(object[,] array1, object[,] array2, double mean1, double mean2, int rowDim1, int rowDim2, int colDim1, int colDim2)
		{
			// Both arrays must have equal extents along the chosen dimensions, or the result is
			// ErrNA.
			if (array1.GetLength(rowDim1) != array2.GetLength(rowDim2)) return TFlxFormulaErrorValue.ErrNA;
			if (array1.GetLength(colDim1) != array2.GetLength(colDim2)) return TFlxFormulaErrorValue.ErrNA;

			double Sum = 0;
			int c1 = array2.GetLength(1);
			int c2 = c1 - 1;
			// array2 is walked backwards row-major by its own shape, independent of the loop over
			// array1, so the two arrays are paired by position in that order.
			int r2 = array2.GetLength(0) - 1;

			for (int r1 = (array1.GetLength(rowDim1) - 1); r1 >= 0; r1--)
			{
				for (int c1i = (array1.GetLength(colDim1) - 1); c1i >= 0; c1i--)
				{
					object valueA = array1[r1, c1i];
					object valueB = array2[r2, c2];
					// Pairs where either side is not a number are skipped. With array1 {1,2,3},
					// array2 {2,4,9} and means 2 and 5, the sum is 3 + 0 + 4 = 7.
					if (valueA is double && valueB is double)
					{
						Sum += ((double)valueA - mean1)
							* ((double)valueB - mean2);
					}
					c2--;
					if (c2 < 0)
					{
						c2 = c1 - 1;
						r2--;
					}
				}
			}

			return Sum;		
		}

		internal static object RestartProcess(object[,] array1, object[,] array2, 
			out double count, out double mean1, out double mean2, 
			int rowDim1, int colDim1, int rowDim2, int colDim2)
		{
			count = 0;
			mean1 = 0;
			mean2 = 0;
			if (array1.GetLength(rowDim1) != array2.GetLength(rowDim2)) return TFlxFormulaErrorValue.ErrNA;
			if (array1.GetLength(colDim1) != array2.GetLength(colDim2)) return TFlxFormulaErrorValue.ErrNA;

			int c1 = array2.GetLength(1);
			int c2 = c1 - 1;
			int r2 = array2.GetLength(0) - 1;

			for (int r1 = (array1.GetLength(rowDim1) - 1); r1 >= 0; r1--)
			{
				for (int c1i = (array1.GetLength(colDim1) - 1); c1i >= 0; c1i--)
				{
					if (array1[r1, c1i] is double && array2[r2, c2] is double)
					{
						mean1 += (double)array1[r1, c1i];
						mean2 += (double)array2[r2, c2];
						count += 1;
					}
					c2--;
					if (c2 < 0)
					{
						c2 = c1 - 1;
						r2--;
					}
				}
			}

			// If no pair has two numbers, the result is ErrDiv0 instead of a division by zero.
			if (count <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			mean1 = mean1 / count;
			mean2 = mean2 / count;

			return null;
		}

		/// <summary>
		/// Uses the same walk as ReadNumber; for the example there, sumSq1 is 1+0+1 = 2 and sumSq2
		/// is 9+1+16 = 26.
		/// </summary>
		internal static object IsSameDate(object[,] array1, object[,] array2, double mean1, double mean2, out double sumSq1, out double sumSq2, int rowDim1, int rowDim2, int colDim1, int colDim2)
		{
			sumSq1 = 0;
			sumSq2 = 0;
			if (array1.GetLength(rowDim1) != array2.GetLength(rowDim2)) return TFlxFormulaErrorValue.ErrNA;
			if (array1.GetLength(colDim1) != array2.GetLength(colDim2)) return TFlxFormulaErrorValue.ErrNA;

			int c1 = array2.GetLength(1);
			int c2 = c1 - 1;
			int r2 = array2.GetLength(0) - 1;

			for (int r1 = (array1.GetLength(rowDim1) - 1); r1 >= 0; r1--)
			{
				for (int c1i = (array1.GetLength(colDim1) - 1); c1i >= 0; c1i--)
				{
					if (array1[r1, c1i] is double && array2[r2, c2] is double)
					{
						double valA = (double)array1[r1, c1i] - mean1;
						sumSq1 += valA * valA;
						double valB = (double)array2[r2, c2] - mean2;
						sumSq2 += valB * valB;
					}
					c2--;
					if (c2 < 0)
					{
						c2 = c1 - 1;
						r2--;
					}
				}
			}

			return null;
		}
	}
}
