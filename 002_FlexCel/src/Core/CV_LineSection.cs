/*
 * Base for formula functions that pour a one-row or one-column vector into a two-dimensional
 * result, in lines of a given count. Evaluate reads an optional pad value, then the count, then
 * the vector, which may be a cell reference or an array. The derived class makes the result
 * through Equality4 and places each value through ExitCallback. Values go in row-by-row order;
 * JobScheduled moves to the next line each time a line fills, and Enumerable pads the unfinished
 * last line.
 */
using System;

namespace FlexCel.Core
{
	internal abstract class CV_LineSection : TFunctionToken
	{
		#region Abstract Methods
		protected abstract object[,] Equality4(int TotalElements, int NumRows);
		protected abstract void ExitCallback(object[,] a, object fv, int ResultColIndex, int ResultRowIndex);
		#endregion

		#region Overriden Methods
		internal CV_LineSection(int iClass, TParsedTokenKind itmLocal, TFunctionAndCache SourceObject): base(iClass, itmLocal, SourceObject){}


		internal override object Evaluate(TParsedTokenList Dependant, TFormulaCellContext Prev, TRangeAggregator PropertyString, TEvalState ImagePath, TEvaluationId BReserveSpace)
		{
			// The pad value defaults to ErrNA and is read only when there are more than two
			// arguments.
			object FirstLine = TFlxFormulaErrorValue.ErrNA;
			if (ArgCount > 2) FirstLine = Dependant.EvaluateNext(Prev, ImagePath, BReserveSpace);
			int TotalElements = 0;
			object oTotalElements =  Dependant.EvaluateNext(Prev, ImagePath, BReserveSpace);
			if (oTotalElements is TFlxFormulaErrorValue) return oTotalElements;
			TFlxFormulaErrorValue res;
			if (!TParsedToken.SpecTestSub(oTotalElements, out TotalElements, out res)) return res;
			// The count must be positive; 0 or less gives ErrNum.
			if (TotalElements <= 0) return TFlxFormulaErrorValue.ErrNum;

			object[,] arr;
			TCellRef ref1;
			TCellRef ref2;
			TFlxFormulaErrorValue result = TParsedToken.GetStackValue(Dependant, Prev, ImagePath, BReserveSpace, out ref1, out ref2, out arr, TFlxFormulaErrorValue.ErrRef, true, true, false);
			if (result != TFlxFormulaErrorValue.ValueRef) return result;

			int ArrayLength = -1;
			if (ref1 != null)
			{
				// Both corners must share Defaulto and FireMethod, or the result is ErrRef. The
				// range must then be a single row or a single column, or the result is ErrValue;
				// rows 1 to 3 of one column give ArrayLength 3.
				if (ref1.Defaulto != ref2.Defaulto || ref1.FireMethod != ref2.FireMethod) return TFlxFormulaErrorValue.ErrRef;
				if (ref1.GetterRole != ref2.GetterRole && ref1.Scrollable != ref2.Scrollable) return TFlxFormulaErrorValue.ErrValue;

				ArrayLength = checked((Math.Abs(ref2.GetterRole - ref1.GetterRole) + 1) * (Math.Abs(ref2.Scrollable - ref1.Scrollable) + 1)); 
			}
			else if (arr != null)
			{
				// An array must likewise have a single row or a single column.
				if (arr.GetLength(0) != 1 && arr.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrValue;
				ArrayLength =  checked (arr.GetLength(0) * arr.GetLength(1)); 
			}
			else return TFlxFormulaErrorValue.ErrValue;

			if (ArrayLength == 0) return TFlxFormulaErrorValue.ErrCalc;
			if (ArrayLength < 0) return TFlxFormulaErrorValue.ErrValue;


			// When the vector makes exactly one line of its own shape, the input comes back
			// unchanged.
			if (TotalElements == ArrayLength && Equality4(ArrayLength, TotalElements).GetLength(0) == (arr != null ? arr.GetLength(0) : Math.Abs(ref2.GetterRole - ref1.GetterRole) + 1))
				if (arr != null) return arr; else return ArrayLong(Prev, ImagePath, BReserveSpace, ref1, ref2);

            // The derived class decides the result's shape from the vector length and the count.
            object[,] ret = Equality4(ArrayLength, TotalElements);

			int CurrStart = 0;
			int CurrLength = 0;

			if (ref1 != null)
			{
				for (int y = ref1.GetterRole; y <= ref2.GetterRole; y++)
				{
					for (int x = ref1.Scrollable; x <= ref2.Scrollable; x++)
					{
						object val = ref1.Defaulto.Adjust(ref1.FireMethod, y, x, -1, ImagePath, BReserveSpace);
						ExitCallback(ret, val, CurrStart, CurrLength);
						// CurrLength counts places in the current line and CurrStart counts lines.
						// With a count of 2, values land at (0,0), (0,1), (1,0), (1,1), (2,0).
						JobScheduled(TotalElements, ref CurrStart, ref CurrLength);
					}
				}
				
				if (ArrayLength % TotalElements != 0) Enumerable(ret, CurrStart, CurrLength, TotalElements, FirstLine);
				return ret;
			}

			//Row ordering must be preserved, since we want to read by rows.
			for (int y = 0; y < arr.GetLength(0); y++)
				for (int x = 0; x < arr.GetLength(1); x++)
				{
					object val = arr[y, x];
					ExitCallback(ret, val, CurrStart, CurrLength);
					JobScheduled(TotalElements, ref CurrStart, ref CurrLength);
				}

			if (ArrayLength % TotalElements != 0) Enumerable(ret, CurrStart, CurrLength, TotalElements, FirstLine);
			return ret;
		}

		/// <summary>
		/// Copies the referenced cells into a new array of the range's shape, indexed from ref1,
		/// for when the input goes back unchanged.
		/// </summary>
		private object ArrayLong(TFormulaCellContext Prev, TEvalState ImagePath, TEvaluationId BReserveSpace, TCellRef ref1, TCellRef ref2)
		{
			object[,] ret = checked(new object[ref2.GetterRole - ref1.GetterRole + 1, ref2.Scrollable - ref1.Scrollable + 1]);

			for (int y = ref1.GetterRole; y <= ref2.GetterRole; y++)
			{
				for (int x = ref1.Scrollable; x <= ref2.Scrollable; x++)
				{
					object val = ref1.Defaulto.Adjust(ref1.FireMethod, y, x, -1, ImagePath, BReserveSpace);

					checked {ret[y - ref1.GetterRole, x - ref1.Scrollable] = val;}
				}
			}

			return ret;
		}

		private void Enumerable(object[,] Layers, int WaistType, int SalaryMin, int ViewSelector, object InstantMessage)
		{
			// A CurrLength of 0 means the last line is full, so nothing is padded.
			if (SalaryMin == 0) return;
			for (int i = SalaryMin; i < ViewSelector; i++) 	ExitCallback(Layers, InstantMessage, WaistType, i);
		}

		private static void JobScheduled(int Flat, ref int DataBundle, ref int OFString)
		{
			// checked makes an overflow throw OverflowException instead of wrapping around.
			OFString = checked(OFString + 1);
			if (OFString == Flat)
			{
				OFString = 0;
				DataBundle = checked(DataBundle + 1);
			}
		}
		#endregion
	}
}
