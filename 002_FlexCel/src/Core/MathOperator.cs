/*
 * Base for comparison operators: it evaluates two operands, compares them through ResolveSizeOf,
 * and lets each subclass turn the integer result into a boolean via IsStale. Scalars give one
 * boolean or error, while array operands are broadcast and compared cell by cell.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal abstract class MathOperator : _default
	{
		protected abstract bool IsStale(int compareResult);

		protected MathOperator(int argCount) : base(argCount)
		{
		}

		/// <summary>
		/// extraLow is passed to ReadFile for each value and formData to ResolveSizeOf; an error
		/// other than 255 replaces the comparison.
		/// </summary>
		protected object ParseNumberNaN(object left, object right, bool extraLow, bool formData)
		{
			object[,] leftArray = left as object[,];
			object[,] rightArray = right as object[,];
			if (leftArray == null && rightArray == null)
			{
				TFlxFormulaErrorValue error;
				int comparison = TParsedToken.ResolveSizeOf(TParsedToken.ReadFile(left, extraLow), TParsedToken.ReadFile(right, extraLow), formData, out error);
				if (error != (TFlxFormulaErrorValue)255)
				{
					return error;
				}
				return this.IsStale(comparison);
			}
			else
			{
				// A scalar beside an array is wrapped as 1x1 so that it repeats over every cell.
				if (leftArray == null)
				{
					leftArray = new object[1, 1];
					leftArray[0, 0] = left;
				}
				if (rightArray == null)
				{
					rightArray = new object[1, 1];
					rightArray[0, 0] = right;
				}
				// Each dimension must match or be 1 on one side: 3x1 against 1x4 gives a 3x4
				// result, while 2x2 against 3x2 gives #N/A.
				if (leftArray.GetLength(0) != rightArray.GetLength(0) && leftArray.GetLength(0) != 1 && rightArray.GetLength(0) != 1)
				{
					return TFlxFormulaErrorValue.ErrNA;
				}
				if (leftArray.GetLength(1) != rightArray.GetLength(1) && leftArray.GetLength(1) != 1 && rightArray.GetLength(1) != 1)
				{
					return TFlxFormulaErrorValue.ErrNA;
				}
				int rowCount = Math.Max(leftArray.GetLength(0), rightArray.GetLength(0));
				int colCount = Math.Max(leftArray.GetLength(1), rightArray.GetLength(1));
				object[,] result = new object[rowCount, colCount];
				for (int i = 0; i < rowCount; i++)
				{
					// A side with only one row or one column always reads index 0 in that
					// dimension.
					int leftRow = 0;
					if (leftArray.GetLength(0) > 1)
					{
						leftRow = i;
					}
					int rightRow = 0;
					if (rightArray.GetLength(0) > 1)
					{
						rightRow = i;
					}
					for (int j = 0; j < colCount; j++)
					{
						int leftCol = 0;
						if (leftArray.GetLength(1) > 1)
						{
							leftCol = j;
						}
						int rightCol = 0;
						if (rightArray.GetLength(1) > 1)
						{
							rightCol = j;
						}
						TFlxFormulaErrorValue cellError;
						int cellComparison = TParsedToken.ResolveSizeOf(TParsedToken.ReadFile(leftArray[leftRow, leftCol], extraLow), TParsedToken.ReadFile(rightArray[rightRow, rightCol], extraLow), formData, out cellError);
						// An error in one cell is stored in that cell and the other cells are
						// still compared.
						if (cellError != (TFlxFormulaErrorValue)255)
						{
							result[i, j] = cellError;
						}
						else
						{
							result[i, j] = this.IsStale(cellComparison);
						}
					}
				}
				return result;
			}
		}

		internal override object Evaluate(TParsedTokenList evaluator, TFormulaCellContext context, TRangeAggregator mode, TEvalState calcState, TEvaluationId calcStack)
		{
			// Operands use the caller's mode only when SubJoinQuery is set, otherwise
			// ContinueType.NextPos; CurrentSearch overrides both with PositionMode.TheDescription.
			TRangeAggregator operandMode = mode.SubJoinQuery ? mode : ContinueType.NextPos;
			if (context.CurrentSearch)
			{
				operandMode = PositionMode.TheDescription;
			}
			object first = evaluator.EvaluateNextWith(context, operandMode, calcState, calcStack);
			// When AccessPolicy is false an error operand is returned at once, so the second
			// operand is not evaluated after a failing first one; when it is true, errors flow
			// into the comparison.
			if (!context.AccessPolicy && (first is TFlxFormulaErrorValue))
			{
				return first;
			}
			object second = evaluator.EvaluateNextWith(context, operandMode, calcState, calcStack);
			if (!context.AccessPolicy && (second is TFlxFormulaErrorValue))
			{
				return second;
			}
			return this.ParseNumberNaN(first, second, context.Dates1904, context.AccessPolicy);
		}
	}
}
