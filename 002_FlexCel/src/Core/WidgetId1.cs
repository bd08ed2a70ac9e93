/*
 * Multiplies two matrices, as MMULT does. TParsedToken.SetFontFamily reads each operand as either
 * a cell range (two corner references) or an in-memory array. For a range, both corners must share
 * Defaulto and FireMethod, or the result is #REF!. Evaluate derives each operand's row and column
 * counts, checks that they agree, and fills a result grid entry by entry through WithStatusCode,
 * which sums products of values fetched by GenTestForInts.
 */
using System;
namespace FlexCel.Core
{
    /// <summary>
    /// This is a instance for the matrix multiplication function
    /// </summary>
    internal sealed class WidgetId1 : TFunctionToken
    {

        internal WidgetId1(TParsedTokenKind args, TFunctionAndCache function): base(2, args, function)
        {	
        }

        internal override object Evaluate(TParsedTokenList calcInfo, TFormulaCellContext cell, TRangeAggregator info, TEvalState cellText, TEvaluationId key)
        {
            TCellRef topLeft1;
            TCellRef bottomRight1;
			object[,] vals1;

			TFlxFormulaErrorValue errValue = TParsedToken.SetFontFamily(calcInfo, cell, cellText, key, out topLeft1, out bottomRight1, out vals1, TFlxFormulaErrorValue.ErrValue, true);
			if (errValue != TFlxFormulaErrorValue.Ignore)
			{
				return errValue;
			}

            int refRows1 = 0;
            int refCols1 = 0;
            int firstRow1 = -1;
            int firstCol1 = -1;
            int valIdx1 = -1;
            ExcelFile xls1 = null;

            // For the first operand, the GetterRole values give the row count and first row, and
            // the Scrollable values give the column count and first column. Abs and Min let the
            // corners come in either order; GetterRole 5 and 2 give 4 rows starting at 2.
            if (topLeft1 != null && bottomRight1 != null)
            {
                if (topLeft1.Defaulto != bottomRight1.Defaulto || topLeft1.FireMethod != bottomRight1.FireMethod)
                    return TFlxFormulaErrorValue.ErrRef;

                refRows1 = Math.Abs(bottomRight1.GetterRole - topLeft1.GetterRole) + 1;
                refCols1 = Math.Abs(bottomRight1.Scrollable - topLeft1.Scrollable) + 1;
                firstRow1 = Math.Min(topLeft1.GetterRole, bottomRight1.GetterRole);
                firstCol1 = Math.Min(topLeft1.Scrollable, bottomRight1.Scrollable);
                valIdx1 = topLeft1.FireMethod;
                xls1 = topLeft1.Defaulto;
            }

            // An array operand replaces any counts taken from references.
            if (vals1 != null)
            {
                refRows1 = vals1.GetLength(0);
                refCols1 = vals1.GetLength(1);
            }

			TCellRef topLeft2;
            TCellRef bottomRight2;
			object[,] vals2;

			TFlxFormulaErrorValue errValue2 = TParsedToken.SetFontFamily(calcInfo, cell, cellText, key, out topLeft2, out bottomRight2, out vals2, TFlxFormulaErrorValue.ErrValue, true);
			if (errValue2 != TFlxFormulaErrorValue.Ignore)
			{
				return errValue2;
			}

            int refRows2 = 0;
            int refCols2 = 0;
            int firstRow2 = -1;
            int firstCol2 = -1;
            int valIdx2 = -1;
            ExcelFile xls2 = null;

            // For the second operand the counts are taken crosswise: the Scrollable span is stored
            // in refRows2 and the GetterRole span in refCols2. The first row and first column
            // still come from GetterRole and Scrollable.
            if (topLeft2 != null && bottomRight2 != null)
            {
                if (topLeft2.Defaulto != bottomRight2.Defaulto || topLeft2.FireMethod != bottomRight2.FireMethod)
                    return TFlxFormulaErrorValue.ErrRef;

                refRows2 = Math.Abs(bottomRight2.Scrollable - topLeft2.Scrollable) + 1;
                refCols2 = Math.Abs(bottomRight2.GetterRole - topLeft2.GetterRole) + 1;
                firstRow2 = Math.Min(topLeft2.GetterRole, bottomRight2.GetterRole);
                firstCol2 = Math.Min(topLeft2.Scrollable, bottomRight2.Scrollable);
                valIdx2 = topLeft2.FireMethod;
                xls2 = topLeft2.Defaulto;
            }

            // An array second operand is read crosswise too: its first dimension becomes refCols2
            // and its second becomes refRows2.
            if (vals2 != null)
            {
                refCols2 = vals2.GetLength(0);
                refRows2 = vals2.GetLength(1);
            }

            // The shared dimension must match and both outer sizes must be positive. For example,
            // a first operand of 3 rows by 2 columns and a second array of 4 by 3 give refRows1 =
            // refRows2 = 3. The result is then 4 by 2, and each entry sums 3 products.
            if (refRows2 != refRows1
                || refCols1 <= 0 || refCols2 <= 0)
                return TFlxFormulaErrorValue.ErrValue;

            object[,] ret = new object[refCols2, refCols1];
            for (int c = 0; c < refCols2; c++)
                for (int r = 0; r < refCols1; r++)
                {
                    object val = WithStatusCode(c, r, refRows2, xls2, valIdx2, firstRow2, firstCol2, vals2, xls1, valIdx1, firstRow1, firstCol1, vals1, cellText, key);
                    // The first non-double stops the loop and becomes the result of the whole
                    // call.
                    if (!(val is double)) return val;
                    ret[c, r] = (double)val;
                }

            return TParsedToken.SetFullName(ret);			
        }

        /// <summary>
        /// Computes entry [c, r] as the sum over t of second-operand value [c, t] times
        /// first-operand value [t, r]. An error value is passed on, and any other non-number, such
        /// as text or null, gives #VALUE!.
        /// </summary>
        [return: Alias("TFormulaValue")]
		private static object WithStatusCode(int c, int r, int rows, ExcelFile xlsOtherVal2, int valIdxOtherVal2, int firstRowOtherVal2, int firstColOtherVal2, [Alias("Object", "TSingleFormulaValue")] object[,] otherVals2, ExcelFile xlsVal1, int valIdxVal1, int firstRowVal1, int firstColVal1, [Alias("Object", "TSingleFormulaValue")] object[,] vals1, TEvalState enumerations, TEvaluationId parameters)
		{
			double bessel = 0;

            for (int t = 0; t < rows; t++)
            {
                object x = GenTestForInts(xlsOtherVal2, valIdxOtherVal2, firstRowOtherVal2, firstColOtherVal2, otherVals2, c, t, enumerations, parameters);
                if (x is TFlxFormulaErrorValue) return x;
                if (!(x is double)) return TFlxFormulaErrorValue.ErrValue;

                object y = GenTestForInts(xlsVal1, valIdxVal1, firstRowVal1, firstColVal1, vals1, t, r, enumerations, parameters);
                if (y is TFlxFormulaErrorValue) return y;
                if (!(y is double)) return TFlxFormulaErrorValue.ErrValue;

                bessel += (double)x * (double)y;
            }
            return bessel;
		}

 		/// <summary>
 		/// Reads from the array when there is one. Otherwise x and t are offsets added to the
 		/// range's first row and first column, and the cell is read through Adjust on the operand's
 		/// ExcelFile.
 		/// </summary>
 		private static object GenTestForInts(ExcelFile xlsOtherVal, int valIdxOtherVal, int rowOtherVal, int colOtherVal, object[,] otherVals, int x, int t, TEvalState enumerations, TEvaluationId parameters)
		{
			if (otherVals == null)
				return xlsOtherVal.Adjust(valIdxOtherVal, rowOtherVal + x, colOtherVal + t, -1, enumerations, parameters);

			return otherVals[x, t];
		}

    }
}
