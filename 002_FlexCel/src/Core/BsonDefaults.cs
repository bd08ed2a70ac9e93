/*
 * Combines the numeric cells of several formula arguments, each an array or a one-area range, into
 * one grid of doubles and returns the sum of that grid. Evaluate goes through PeekMessages to
 * PossibleNames, which reads each of FArgCount arguments and hands it to AddArrayValues or
 * AddRangeValues. The first argument sizes values and skipped and seeds each cell through
 * CheckFrozen, and each later argument is folded into the same cell through CutToSecond. A cell
 * that is not a number in any argument is marked skipped and left out of the sum, and the first
 * error value met becomes the result.
 */
using System;

namespace FlexCel.Core
{
	internal abstract class BsonDefaults: TFunctionToken
	{
		/// <summary>
		/// When true, a later argument needs only the same number of cells as the first and is
		/// paired with it in row-major order, and a count mismatch gives ErrNA; when false, rows
		/// and columns must match exactly or the result is ErrValue.
		/// </summary>
		private readonly bool matchByCount;

		#region CheckFrozen
		/// <summary>
		/// Turns a number from the first argument into the starting value of its cell.
		/// </summary>
		protected abstract double CheckFrozen(double value);
		#endregion

	
		#region CutToSecond
		/// <summary>
		/// Folds a number from a later argument into the value already held for its cell.
		/// </summary>
		protected abstract double CutToSecond(double acc, double value);
		#endregion

	
		internal BsonDefaults(int lastIdx, TParsedTokenKind typeIndices, TFunctionAndCache s, bool matchByCount)
			:base(lastIdx, typeIndices, s)
		{
			this.matchByCount = matchByCount;
		}

		#region Evaluate
		internal override object Evaluate(TParsedTokenList data, TFormulaCellContext currentarg, TRangeAggregator key, TEvalState col, TEvaluationId delegateArgs)
		{
			double[,] values = null;
			bool[,] skipped = null;

			// Lowered again in the finally block, so the counter is restored whether evaluation
			// returns a result, returns an error or throws.
			currentarg.InternalCall++;
			try
			{
				object cmp = PeekMessages(data, currentarg, col, delegateArgs, ref skipped, ref values);
				if (cmp != null) return cmp;

				double res = 0;
				for (int i = 0; i < values.GetLength(0); i++)
				{
					for (int j = 0; j < values.GetLength(1); j++)
					{
						if (!skipped[i, j]) res += values[i, j];
					}
				}
				return res;
			}
			finally
			{
				currentarg.InternalCall--;
			}


		}

		protected object PeekMessages(TParsedTokenList data, TFormulaCellContext currentarg, TEvalState col, TEvaluationId delegateArgs, ref bool[,] skipped, ref double[,] values)
		{
			double[,] secondValues = null;
			// second is false, so first-argument numbers land in values and secondValues is never
			// allocated.
			return PossibleNames(data, currentarg, col, delegateArgs, ref skipped, ref values, ref secondValues, false);
		}


		private object AddArrayValues(ref double[,] values, ref double[,] secondValues, ref bool[,] skipped, object[,] arr, bool second, bool dates1904)
		{
			if (values == null)
			{
				values = new double[arr.GetLength(0), arr.GetLength(1)];
				if (second) secondValues = new double[arr.GetLength(0), arr.GetLength(1)];
				skipped = new bool[arr.GetLength(0), arr.GetLength(1)];

				for (int i = 0; i < values.GetLength(0); i++)
				{
					for (int j = 0; j < values.GetLength(1); j++)
					{
						object v = TParsedToken.ReadFile(arr[i, j], dates1904);
						// The first error cell stops the read and becomes the function's result.
						if (v is TFlxFormulaErrorValue) return v;
						if (v is double)
						{
							if (second)
							{
								secondValues[i, j] = CheckFrozen((double)v);
							}
							else
							{
								values[i, j] = CheckFrozen((double)v);
							}
						}
						else
						{
							skipped[i, j] = true;
						}
					}
				}
			}
			else
			{
				if (matchByCount)
				{
						
					if (values.GetLength(0) != arr.GetLength(0)
						|| values.GetLength(1) != arr.GetLength(1))
					{
						// Shapes may differ when counts agree: a 2x3 first argument accepts a 3x2
						// array, but not a 2x2 one.
						if (values.GetLength(0) * values.GetLength(1) != arr.GetLength(0) * arr.GetLength(1)) return TFlxFormulaErrorValue.ErrNA;
					}
				}
				else
				{
					if (values.GetLength(0) != arr.GetLength(0))
						return TFlxFormulaErrorValue.ErrValue;
					if (values.GetLength(1) != arr.GetLength(1))
						return TFlxFormulaErrorValue.ErrValue;
				}

				int k = 0;
				int l = 0;
				// k and l walk arr row-major on their own, with l wrapping after q, so with a 2x3
				// grid and a 3x2 array values[0,2] is paired with arr[1,0].
				int q = arr.GetLength(1) - 1;
				for (int i = 0; i < values.GetLength(0); i++)
				{
					for (int j = 0; j < values.GetLength(1); j++)
					{
						object v = TParsedToken.ReadFile(arr[k, l], dates1904);
						if (v is TFlxFormulaErrorValue) return v;
						if (v is double)
						{
							values[i, j] = CutToSecond(values[i, j], (double)v);
						}
						else
						{
							skipped[i, j] = true;
							values[i, j] = 0;
						}

						if (l < q)
						{
							l++;
						}
						else
						{
							l = 0;
							k++;
						}

					}
				}
			}
			return null;
		}

		protected object PossibleNames(TParsedTokenList data, TFormulaCellContext currentarg, TEvalState col, TEvaluationId delegateArgs, ref bool[,] skipped, ref double[,] values, ref double[,] secondValues, bool second)
		{
			for (int i = 0; i < FArgCount; i++)
			{
				AzureADGraph range = null;
				object[,] arr = null;
				TFlxFormulaErrorValue tfev = TParsedToken.TestDistinctDZ(data, currentarg, col, delegateArgs, out range, out arr, TFlxFormulaErrorValue.ErrRef, true, true, true);
				// 255 is treated as no error; any other value is returned as the result.
				if (tfev != (TFlxFormulaErrorValue)255) return tfev;
				if (arr != null)
				{
					object cmp = AddArrayValues(ref values, ref secondValues, ref skipped, arr, second, currentarg.Dates1904);
					if (cmp != null) return cmp;
				}
				else
				{
					object cmp = AddRangeValues(currentarg.Workbook, ref values, ref secondValues, ref skipped, range, col, delegateArgs, second);
					if (cmp != null) return cmp;
				}
			}

			// values is still null only when no argument was read, because both readers either
			// allocate it or return an error.
			if (values == null) return TFlxFormulaErrorValue.ErrNA;
			return null;
		}

		private object AddRangeValues(ExcelFile excel, ref double[,] values, ref double[,] secondValues, ref bool[,] skipped, AzureADGraph range, TEvalState col, TEvaluationId delegateArgs, bool second)
		{
			// Only a reference whose EndCharacters is 1, holding one or two cell refs, is
			// accepted; a single ref is read as a one-cell range.
			if (range.EndCharacters != 1) return TFlxFormulaErrorValue.ErrValue;
			if (range[0].Length < 1 || range[0].Length > 2) return TFlxFormulaErrorValue.ErrValue;

			TCellRef cr1 = range[0][0];
			TCellRef cr2 = cr1;

			if (range[0].Length > 1) cr2 = range[0][1];
			if (cr1 == null || cr2 == null) return TFlxFormulaErrorValue.ErrNA;

			// Both corners must share the same Defaulto object and FireMethod value, or the result
			// is ErrRef.
			if (!ReferenceEquals(cr1.Defaulto, cr2.Defaulto) || cr1.FireMethod != cr2.FireMethod) return TFlxFormulaErrorValue.ErrRef;
			TParsedToken.TestArrayEmpty(ref cr1, ref cr2);

			// Corners may come in any order: GetterRole indexes the grid's first dimension and
			// Scrollable its second, so corners (5,3) and (2,1) start at (2,1) and give a 4x3
			// grid.
			int r1 = Math.Min(cr1.GetterRole, cr2.GetterRole);
			int c1 = Math.Min(cr1.Scrollable, cr2.Scrollable);
			int cf = Math.Max(cr1.Scrollable, cr2.Scrollable);

			if (values == null)
			{
				values = new double[Math.Abs(cr1.GetterRole - cr2.GetterRole) + 1, Math.Abs(cr1.Scrollable - cr2.Scrollable) + 1];
				if (second) secondValues = new double[Math.Abs(cr1.GetterRole - cr2.GetterRole) + 1, Math.Abs(cr1.Scrollable - cr2.Scrollable) + 1];
				skipped = new bool[Math.Abs(cr1.GetterRole - cr2.GetterRole) + 1, Math.Abs(cr1.Scrollable - cr2.Scrollable) + 1];

				for (int i = 0; i < values.GetLength(0); i++)
				{
					for (int j = 0; j < values.GetLength(1); j++)
					{
						object v = TParsedToken.ReadFile(cr1.Defaulto.Adjust(cr1.FireMethod, i + r1, j + c1, -1, col, delegateArgs), excel.OptionsDates1904);
						if (v is TFlxFormulaErrorValue) return v;
						if (v is double)
						{
							if (second)
							{
								secondValues[i, j] = CheckFrozen((double)v);
							}
							else
							{
								values[i, j] = CheckFrozen((double)v);
							}
						}
						else
						{
							skipped[i, j] = true;
						}
					}
				}
			}
			else
			{
				if (matchByCount)
				{
					if (values.GetLength(0) * values.GetLength(1) != (Math.Abs(cr1.GetterRole - cr2.GetterRole) + 1) * (Math.Abs(cr1.Scrollable - cr2.Scrollable) + 1)) return TFlxFormulaErrorValue.ErrNA;
				}
				else
				{
					if (values.GetLength(0) != Math.Abs(cr1.GetterRole - cr2.GetterRole) + 1) return TFlxFormulaErrorValue.ErrValue;
					if (values.GetLength(1) != Math.Abs(cr1.Scrollable - cr2.Scrollable) + 1) return TFlxFormulaErrorValue.ErrValue;
				}

				// The range is walked row-major from (r1,c1), with j going back to c1 after cf,
				// which matches the order used for arrays.
				int i = r1;
				int j = c1;
				for (int k = 0; k < values.GetLength(0); k++)
				{
					for (int l = 0; l < values.GetLength(1); l++)
					{
						object v = TParsedToken.ReadFile(cr1.Defaulto.Adjust(cr1.FireMethod, i, j, -1, col, delegateArgs), excel.OptionsDates1904);
						if (v is TFlxFormulaErrorValue) return v;
						if (v is double)
						{
							values[k, l] = CutToSecond(values[k, l], (double)v);
						}
						else
						{
							skipped[k, l] = true;
							values[k, l] = 0;
						}

						if (j < cf)
						{
							j++;
						}
						else
						{
							j = c1;
							i++;
						}

					}
				}
			}
			return null;
		}
		#endregion
	}
}
