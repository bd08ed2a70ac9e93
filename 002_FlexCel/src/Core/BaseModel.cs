/*
 * Evaluates a formula function that keeps only the rows or columns of one array whose matching
 * entry in another, one-dimensional array is true. Evaluate reads an optional fallback value, then
 * the condition array, then the data array from the token list. It decides whether the conditions
 * select rows or columns, collects the indexes whose condition converts to true, and copies those
 * rows or columns of the data array into a new array. Errors met while reading stack values or
 * conditions end the evaluation at once and are returned.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class BaseModel : TFunctionToken
	{
		internal BaseModel(int ShouldShow, TParsedTokenKind ServerHi, TFunctionAndCache HighestSeqNo)
			: base (ShouldShow, ServerHi, HighestSeqNo)
		{
		}

		internal override object Evaluate(TParsedTokenList CurrentHealth, TFormulaCellContext ScrollViewer, TRangeAggregator MatchCaseText, TEvalState IsEmptyElement, TEvaluationId BusyTimeout)
		{

			// Result used when no condition is true, unless an extra argument replaces it below.
			object res = TFlxFormulaErrorValue.ErrCalc;

			// When Selector is above 2, an extra value is read first and becomes the result
			// returned when nothing is selected.
			if (Selector > 2)
			{
				res = CurrentHealth.EvaluateNext(ScrollViewer, IsEmptyElement, BusyTimeout);
				// A BarCommand value is not kept as the fallback result; ErrCalc is used instead.
				if (res is BarCommand) res = TFlxFormulaErrorValue.ErrCalc;

			}

			//des-varianize array1
			object[,] array1FRaw;
			TCellRef deArr1Rows;
			TCellRef deArr1Cols;
			var deArr1Err = TParsedToken.GetStackValue(CurrentHealth, ScrollViewer, IsEmptyElement, BusyTimeout, out deArr1Rows, out deArr1Cols, out array1FRaw, TFlxFormulaErrorValue.ErrRef, true, true, false);
			// ErrUnknown is the value that means GetStackValue succeeded; any other value is an
			// error and becomes the result.
			if (deArr1Err != TFlxFormulaErrorValue.ErrUnknown) return deArr1Err;

			int array1Rows;
			int array1Cols;

			object retVal1;
			// IsInReplace2 yields the row and column counts; when it returns false, retVal1 is the
			// function's result as it stands.
			if (!TParsedToken.IsInReplace2(deArr1Rows, deArr1Cols, array1FRaw, out array1Rows, out array1Cols, out retVal1)) return retVal1;

			//des-varianize array2
			object[,] array2FRaw;
			TCellRef deArr2Rows;
			TCellRef deArr2Cols;
			var deArr2Err = TParsedToken.GetStackValue(CurrentHealth, ScrollViewer, IsEmptyElement, BusyTimeout, out deArr2Rows, out deArr2Cols, out array2FRaw, TFlxFormulaErrorValue.ErrRef, true, true, false);
			if (deArr2Err != TFlxFormulaErrorValue.ErrUnknown) return deArr2Err;

			int array2Rows;
			int array2Cols;

			object retVal2;
			if (!TParsedToken.IsInReplace2(deArr2Rows, deArr2Cols, array2FRaw, out array2Rows, out array2Cols, out retVal2)) return retVal2;


			// The condition array must be a single row or a single column; a 2x2 condition array
			// gives ErrValue.
			if (array1Rows != 1 && array1Cols != 1) return TFlxFormulaErrorValue.ErrValue; //Array1 must be 1 dimension.

			bool sameDirection;
			// A condition row selects columns of the data array, so their column counts must
			// agree. A single condition cell with a one-row data array selects rows instead. A
			// condition column selects rows, so row counts must agree.
			if (array1Rows == 1)
			{
				if (array2Rows == 1 && array1Cols == 1) sameDirection = true;
				else
				{
					if (array2Cols != array1Cols) return TFlxFormulaErrorValue.ErrValue; //Main dimension of arrays must agree.
					sameDirection = false;
				}
			}
			else
			{
				if (array2Cols == 1 && array1Rows == 1) sameDirection = false;
				else
				{
					if (array2Rows != array1Rows) return TFlxFormulaErrorValue.ErrValue; //Main dimension of arrays must agree.
					sameDirection = true;
				}
			}

			// Capacity is the length of the condition vector, the most indexes that can be
			// selected.
			System.Collections.Generic.List<int> col1True = new System.Collections.Generic.List<int>(Math.Max(array1Rows, array1Cols));
			for (int r = 0; r < array1Rows; r++)
				for (int c = 0; c < array1Cols; c++)
				{
					// Each condition is read at its own position. An error value ends the
					// evaluation, and a value that cannot become a bool gives ErrValue.
					object condRes = IsUpperCase(IsEmptyElement, BusyTimeout, array1FRaw, deArr1Rows, deArr1Cols, r, c);
					if (condRes is TFlxFormulaErrorValue) return condRes;

					bool condB;
					if (!TParsedToken.UpdateSeats(condRes, out condB)) return TFlxFormulaErrorValue.ErrValue;

					// The stored index is the row when rows are being selected and the column
					// otherwise, so it indexes the data array directly.
					if (condB)
						if (sameDirection)
							col1True.Add(r);
						else
							col1True.Add(c);
				}

			// Nothing selected returns the fallback, ErrCalc unless a third argument was given.
			if (col1True.Count == 0) return res;

			// Example: conditions {TRUE;FALSE;TRUE} (3x1) against 3x2 data give col1True = [0, 2]
			// and a 2x2 result holding data rows 0 and 2.
			object[,] newArray = sameDirection ? new object[col1True.Count, array2Cols] : new object[array2Rows, col1True.Count];
			for (int r = 0; r < col1True.Count; r++)
				if (sameDirection)
				{
					for (int c = 0; c < array2Cols; c++)
					{
						// Values are copied as read, error values included, without further
						// checks.
						object valRes = IsUpperCase(IsEmptyElement, BusyTimeout, array2FRaw, deArr2Rows, deArr2Cols, col1True[r], c);
						newArray[r, c] = valRes;
					}
				}
				else
				{
					for (int c = 0; c < array2Rows; c++)
					{
						// In column mode the selected data column r becomes result column r, and
						// all of its rows are copied.
						object valRes = IsUpperCase(IsEmptyElement, BusyTimeout, array2FRaw, deArr2Rows, deArr2Cols, c, col1True[r]);
						newArray[c, r] = valRes;
					}
				}



			return newArray;
		}
	}
}
