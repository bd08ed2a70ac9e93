/*
 * Picks whole rows (LoadedAssembly) or whole columns (NoneClass) out of a range or array by
 * 1-based index, where a negative index counts back from the end. OtherMap.Evaluate reads the
 * index arguments, then the source, and sizes the result through AddPart. It then fills one output
 * row or column per index, through RaiseCompleted when the source is a cell reference or CreateDB
 * when it is an in-memory array. The subclasses return (TFlxFormulaErrorValue)255 to mean success;
 * any other value stops Evaluate and becomes the formula result.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal abstract class OtherMap: TFunctionToken
	{
		/// <summary>
		/// Receives the source row count, the source column count and the number of indices; each
		/// subclass keeps one source dimension and replaces the other with parentCount.
		/// </summary>
		protected abstract object[,] AddPart(int rowDest, int columnDest, int parentCount);

		/// <summary>
		/// Fills output slot iRow from a reference source spanning gett to setter; parentToTest is
		/// the 1-based index, which may be negative.
		/// </summary>
		protected abstract TFlxFormulaErrorValue RaiseCompleted(int iRow, int parentToTest, object[,]val, TFormulaCellContext source, TEvaluationId ge, TEvalState cnvHyper, TCellRef gett, TCellRef setter);
		protected abstract TFlxFormulaErrorValue CreateDB(int iCol, int parentToTest, object[,] val, object[,] dv);


		internal OtherMap(int minVersion, TParsedTokenKind trace, TFunctionAndCache sparklyPinata):base(minVersion, trace, sparklyPinata)
		{
		}

		internal override object Evaluate(TParsedTokenList start, TFormulaCellContext sink, TRangeAggregator currentSlice, TEvalState cnvHyper, TEvaluationId ge)
		{
			List<int> parents = new List<int>(ArgCount);
			// Every argument except one is an index; the remaining argument, read last, is the
			// source.
			for (int i = 0; i < ArgCount - 1; i ++)
			{
				object o1 = start.EvaluateNext(sink, cnvHyper, ge);
				if (o1 is TFlxFormulaErrorValue) return o1;

				object[,] arr = o1 as object[,];
				if (arr != null)
				{
					// An index argument may be an array, but only a single row or a single column;
					// a 2x2 block gives #VALUE.
					if (arr.GetLength(0) != 1 && arr.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrValue;
					// Elements are appended from the last cell backwards, so they come out in
					// their original order once parents is walked from its end below.
					for (int r = arr.GetLength(0) - 1; r >= 0; r--)
						for (int c = arr.GetLength(1) - 1; c >= 0; c--)
						{
							TFlxFormulaErrorValue err;
							int intVal;
							// SpecTestSub turns the value into an int or hands back the error to
							// return.
							if (!TParsedToken.SpecTestSub(arr[r,c], out intVal, out err)) return err;
							parents.Add(intVal);

						}
				}
				else
				{
					TFlxFormulaErrorValue err;
					int intVal;
					if (!TParsedToken.SpecTestSub(o1, out intVal, out err)) return err;
					parents.Add(intVal);
				}
			}

			object[,] val;
			TCellRef me; TCellRef setter; 
			// GetStackValue sets me and setter for a cell reference or val for an array; 255 means
			// it succeeded.
			TFlxFormulaErrorValue result = TParsedToken.GetStackValue(start, sink, cnvHyper, ge, out me, out setter, out val, TFlxFormulaErrorValue.ErrRef, true, true, false);
			if (result != (TFlxFormulaErrorValue)255) return result;
		

			int start_row, start_col;
			object resultResult;
			// Yields the source row and column counts passed to AddPart, or the result to return
			// when it fails.
			if (!TParsedToken.IsInReplace2(me, setter, val, out start_row, out start_col, out resultResult)) return resultResult;

			// With no index collected, for example when ArgCount is 1, the result is #VALUE.
			if (parents.Count <= 0) return  TFlxFormulaErrorValue.ErrValue;

			object[,] ret = AddPart(start_row, start_col, parents.Count);

			// A reference source is read cell by cell through RaiseCompleted; an array source is
			// copied through CreateDB.
			if (me != null)
			{
				// Walking parents from its end puts the last collected index in output slot 0:
				// with three indices, parents[2] fills slot 0 and parents[0] fills slot 2. The
				// first failing index stops the loop and its error is returned.
				for (int i = parents.Count - 1; i >= 0; i--)
				{
					var retVal = RaiseCompleted(parents.Count - i - 1, /*1 based for excel min count*/ parents[i], ret, sink, ge, cnvHyper, me, setter);
					if (retVal != (TFlxFormulaErrorValue)255) return retVal;
				}

			}
			else
			{
				for (int i = parents.Count - 1; i >= 0; i--)
				{
					var retVal = CreateDB(parents.Count - i - 1, /*1 based for excel min count*/ parents[i], ret, val);
					if (retVal != (TFlxFormulaErrorValue)255) return retVal;
				}
			}

			return ret;
		}

		
	}

	internal sealed class LoadedAssembly: OtherMap
	{
		internal LoadedAssembly(int minVersion, TParsedTokenKind trace, TFunctionAndCache sparklyPinata)
			:base(minVersion, trace, sparklyPinata)
		{
		}

		protected override object[,] AddPart(int rowDest, int columnDest, int parentCount)
		{
			// One output row per index, as wide as the source.
			return new object[parentCount, columnDest];
		}

		protected override TFlxFormulaErrorValue RaiseCompleted(int iRow, int parentToTest, object[,] val, TFormulaCellContext source, TEvaluationId ge, TEvalState cnvHyper, TCellRef gett, TCellRef setter)
		{
			// Index 0, or one larger in magnitude than the number of rows from gett to setter,
			// gives #VALUE.
			if (parentToTest == 0 || Math.Abs(parentToTest) > (setter.GetterRole - gett.GetterRole + 1)) return TFlxFormulaErrorValue.ErrValue;

			// Positive indices count down from the first row, negative ones up from the last: for
			// rows 5 to 9, index 2 gives row 6 and index -1 gives row 9.
			int r = parentToTest > 0? gett.GetterRole + parentToTest - 1 : setter.GetterRole + parentToTest + 1;

			for (int c = 0; c < setter.Scrollable - gett.Scrollable + 1; c++)
			{
				// Each cell value comes from gett.Defaulto.Adjust for row r and the matching
				// source column, and lands in output row iRow.
				val[iRow, c] = gett.Defaulto.Adjust(gett.FireMethod, r, gett.Scrollable + c, -1, cnvHyper, ge);
			}

			return(TFlxFormulaErrorValue)255;
		}

		protected override TFlxFormulaErrorValue CreateDB(int iCol, int parentToTest, object[,] val, object[,] dv)
		{
			// Same check, against the array's row count.
			if (parentToTest == 0 || Math.Abs(parentToTest) > dv.GetLength(0)) return TFlxFormulaErrorValue.ErrValue;

			// For a 4-row array, index 1 maps to row 0 and index -1 to row 3.
			int r = parentToTest > 0? parentToTest - 1 : dv.GetLength(0) + parentToTest;
			for (int c = 0; c < dv.GetLength(1); c++)
			{
				// Copies array row r into output row iCol; iCol is the output row slot here.
				val[iCol, c] = dv[r, c];
			}

			return(TFlxFormulaErrorValue)255;
		}

	}

	internal sealed class NoneClass: OtherMap
	{
		internal NoneClass(int minVersion, TParsedTokenKind trace, TFunctionAndCache sparklyPinata)
			:base(minVersion, trace, sparklyPinata)
		{
		}

		protected override object[,] AddPart(int rowDest, int columnDest, int parentCount)
		{
			// Keeps the source row count and makes one output column per index.
			return new object[rowDest, parentCount];
		}

		protected override TFlxFormulaErrorValue RaiseCompleted(int iRow, int parentToTest, object[,] val, TFormulaCellContext source, TEvaluationId ge, TEvalState cnvHyper, TCellRef gett, TCellRef setter)
		{
			// Validates against the number of columns from gett to setter.
			if (parentToTest == 0 || Math.Abs(parentToTest) > (setter.Scrollable - gett.Scrollable + 1)) return TFlxFormulaErrorValue.ErrValue;

			// For columns 3 to 6, index 1 gives column 3 and index -2 gives column 5.
			int c = parentToTest > 0? gett.Scrollable + parentToTest - 1: setter.Scrollable + parentToTest + 1;
			for (int r = 0; r < setter.GetterRole - gett.GetterRole + 1; r++)
			{
				// Copies every row of column c into output column iRow.
				val[r, iRow] = gett.Defaulto.Adjust(gett.FireMethod, gett.GetterRole + r, c, -1, cnvHyper, ge);
			}

			return(TFlxFormulaErrorValue)255;
		}

		protected override TFlxFormulaErrorValue CreateDB(int iCol, int parentToTest, object[,] val, object[,] dv)
		{
			// Validates against the array's column count; r below holds a column index.
			if (parentToTest == 0 || Math.Abs(parentToTest) > dv.GetLength(1)) return TFlxFormulaErrorValue.ErrValue;

			// With 5 columns, index -1 maps to column 4.
			int r = parentToTest > 0? parentToTest - 1 : dv.GetLength(1) + parentToTest;
			for (int c = 0; c < dv.GetLength(0); c++)
			{
				// Copies source column r into output column iCol.
				val[c, iCol] = dv[c, r];
			}

			return(TFlxFormulaErrorValue)255;
		}


	}
}
